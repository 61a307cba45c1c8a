using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace alviVia
{
    /// <summary>
    /// The sync engines' HTTP client (HTTP/1.0 and 1.1 over exd, so TLS and the firewall settings
    /// apply), used by the AS2, GISB and RosettaNet senders: GET (B), HEAD (a) and POST (w, of the
    /// post data Ro or the stream Y), one connection per request. The request carries the
    /// configured header fields (user agent, Accept, Referer, From, Pragma, content type, Basic
    /// authorization, a Range from Gl, further headers Gu); the reply is kept (status line ha,
    /// header block hy, body hF up to the OA limit) and reported as it comes: headers (FireHeader,
    /// cookies d), body pieces (Qv, the last one flagged) and transfer events. Redirects are
    /// followed when allowed (GD: 0 never, 1 always, 2 same scheme; RF; QJ may refuse one). A
    /// reply of 400 and up is an error carrying its status code.
    /// </summary>
    internal class etf : exd
    {
        /// <summary>A server certificate an engine keeps apart and hands out through UW.</summary>
        protected internal etP vqm;
        /// <summary>The thread running the current request (null between requests).</summary>
        protected internal System.Threading.Thread A;
        /// <summary>The head of the last request sent.</summary>
        protected internal byte[] vky = ewY.h;

        private string httpVersion = "1.1";
        private string userAgent = "";
        private int bodyLimit;
        private int authScheme;
        private int followRedirects;
        private bool handleRedirects = true;
        private string user = "";
        private string password = "";
        private string from = "";
        private string accept = "";
        private string referer = "";
        private string pragma = "";
        private string contentType = "";
        private string otherHeaders = "";
        private long startByte;
        private byte[] postData = ewY.h;
        private BSi postStream;
        private string url = "";
        private string statusLine = "";
        private string responseHeaders = "";
        private MemoryStream responseBody = new MemoryStream();
        private eLi proxy = new eLi();
        private Bha cookies = new Bha();

        public etf(object owner, object context) : base(owner, context)
        {
        }

        // ---- request settings ----

        /// <summary>Sets the HTTP version ("1.0" or "1.1").</summary>
        public void GI(string version) { httpVersion = version == "1.0" ? "1.0" : "1.1"; }

        public string hd() { return userAgent; }

        public void GB(string value) { userAgent = value ?? ""; }

        /// <summary>Sets the most bytes of a reply body kept for hF (0: all); the events get all of it.</summary>
        public void OA(int limit) { bodyLimit = limit; }

        /// <summary>The authentication scheme: 0 Basic, 3 none (the others are not supported).</summary>
        public int hU() { return authScheme; }

        public void GG(int scheme) { authScheme = scheme; }

        /// <summary>Whether redirects are followed: 0 never, 1 always, 2 when the scheme stays the same.</summary>
        public int hr() { return followRedirects; }

        public void GD(int value) { followRedirects = value; }

        /// <summary>Whether this client follows redirects itself (within GD); off, a redirect reply is returned as it is.</summary>
        public bool hb() { return handleRedirects; }

        public void RF(bool value) { handleRedirects = value; }

        public string hT() { return password; }

        public void GY(string value) { password = value ?? ""; }

        public string hG() { return user; }

        public void Rz(string value) { user = value ?? ""; }

        /// <summary>The From header.</summary>
        public virtual string vh() { return from; }

        public virtual void OU(string value) { from = value ?? ""; }

        /// <summary>Sets the Accept header.</summary>
        public void GX(string value) { accept = value ?? ""; }

        /// <summary>Sets the Referer header.</summary>
        public void Gm(string value) { referer = value ?? ""; }

        /// <summary>Sets the Pragma header.</summary>
        public void Gw(string value) { pragma = value ?? ""; }

        /// <summary>The Content-Type of posted data.</summary>
        public void RN(string value) { contentType = value ?? ""; }
        public string hc() { return contentType; }

        /// <summary>Sets further header lines (CRLF-separated).</summary>
        public void Gu(string value) { otherHeaders = value ?? ""; }

        /// <summary>Sets the first byte asked for (a Range header when above 0).</summary>
        public void Gl(long value) { startByte = value; }

        /// <summary>The data posted by w.</summary>
        public byte[] hv() { return postData; }

        public void Ro(byte[] value) { postData = value ?? ewY.h; }

        /// <summary>Whether a post stream of unknown length can be sent as it is (no: the client sends a length, so engines buffer such a stream first).</summary>
        public bool hi() { return false; }

        /// <summary>Sets a stream posted by w instead of the post data (null: the post data).</summary>
        public void Y(BSi stream) { postStream = stream; }

        /// <summary>The URL of the request (set, or the last one sent).</summary>
        public string cj() { return url; }

        public void Rj(string value) { url = value ?? ""; }

        /// <summary>The proxy settings.</summary>
        public eLi cz() { return proxy; }

        public void RT(eLi value) { proxy = value ?? new eLi(); }

        /// <summary>The cookies (nsoftware.IPWorksEDI.HTTPCookie): those the server set, and those added; sent with the requests they match.</summary>
        public Bha hQ() { return cookies; }

        // ---- reply ----

        /// <summary>The status line of the reply.</summary>
        public string ha() { return statusLine; }

        /// <summary>The header block of the reply.</summary>
        public string hy() { return responseHeaders; }

        /// <summary>The body of the reply (up to the OA limit).</summary>
        public byte[] hF() { return responseBody.ToArray(); }

        /// <summary>Clears the reply and the request data, before a new request.</summary>
        protected internal virtual void vp()
        {
            statusLine = responseHeaders = "";
            responseBody = new MemoryStream();
            postData = ewY.h;
            postStream = null;
        }

        /// <summary>Restores the defaults.</summary>
        public override void vm()
        {
            base.vm();
            vp();
            httpVersion = "1.1";
            userAgent = user = password = from = accept = referer = pragma = contentType = otherHeaders = url = "";
            bodyLimit = authScheme = followRedirects = 0;
            handleRedirects = true;
            startByte = 0;
        }

        // ---- requests ----

        /// <summary>GET: fetches the URL.</summary>
        public void B(string target)
        {
            Request("GET", target, false);
        }

        /// <summary>HEAD: fetches the headers of the URL.</summary>
        public void a(string target)
        {
            Request("HEAD", target, false);
        }

        /// <summary>POST: sends the post data (or stream) to the URL.</summary>
        public void w(string target)
        {
            Request("POST", target, true);
        }

        /// <summary>The request head (request line and header fields) for the method and the current URL.</summary>
        public byte[] z(string method)
        {
            Uri address = Parse(url);
            StringBuilder head = new StringBuilder();
            head.Append(method).Append(' ').Append(address.PathAndQuery).Append(" HTTP/").Append(httpVersion).Append("\r\n");
            head.Append("Host: ").Append(address.IsDefaultPort ? address.Host : address.Host + ":" + address.Port).Append("\r\n");
            if (userAgent.Length > 0) head.Append("User-Agent: ").Append(userAgent).Append("\r\n");
            if (accept.Length > 0) head.Append("Accept: ").Append(accept).Append("\r\n");
            if (referer.Length > 0) head.Append("Referer: ").Append(referer).Append("\r\n");
            if (from.Length > 0) head.Append("From: ").Append(from).Append("\r\n");
            if (pragma.Length > 0) head.Append("Pragma: ").Append(pragma).Append("\r\n");
            if (user.Length > 0 && authScheme == 0)
                head.Append("Authorization: Basic ").Append(Convert.ToBase64String(Encoding.UTF8.GetBytes(user + ":" + password))).Append("\r\n");
            string cookieLine = "";
            foreach (nsoftware.IPWorksEDI.HTTPCookie cookie in cookies)
                if (cookie.Matches(address.Host, address.AbsolutePath)) cookieLine += (cookieLine.Length > 0 ? "; " : "") + cookie;
            if (cookieLine.Length > 0) head.Append("Cookie: ").Append(cookieLine).Append("\r\n");
            if (startByte > 0) head.Append("Range: bytes=").Append(startByte).Append("-\r\n");
            bool posting = method == "POST";
            if (posting && contentType.Length > 0 && otherHeaders.IndexOf("Content-Type:", StringComparison.OrdinalIgnoreCase) < 0)
                head.Append("Content-Type: ").Append(contentType).Append("\r\n");
            if (posting && otherHeaders.IndexOf("Content-Length:", StringComparison.OrdinalIgnoreCase) < 0)
            {
                if (postStream == null) head.Append("Content-Length: ").Append(postData.Length).Append("\r\n");
                else if (postStream.k != null && postStream.k.CanSeek) head.Append("Content-Length: ").Append(postStream.k.Length - postStream.k.Position).Append("\r\n");
            }
            string more = otherHeaders.Trim('\r', '\n');
            if (more.Length > 0) head.Append(more).Append("\r\n");
            head.Append("Connection: close\r\n\r\n");
            return Encoding.ASCII.GetBytes(head.ToString());
        }

        /// <summary>The header fields a request with the method would carry (the head of z without its request line).</summary>
        public new string E(string method)
        {
            string head = Encoding.ASCII.GetString(z(method));
            return head.Substring(head.IndexOf("\r\n", StringComparison.Ordinal) + 2);
        }

        private static Uri Parse(string target)
        {
            Uri address;
            if (!Uri.TryCreate(target, UriKind.Absolute, out address) || (address.Scheme != "http" && address.Scheme != "https"))
                throw new ewr(121, "Invalid URL: " + target);
            return address;
        }

        private void Request(string method, string target, bool posting)
        {
            if (user.Length > 0 && authScheme != 0 && authScheme != 3)
                throw new ewr(202, "The HTTP client supports the authentication schemes 0 (Basic) and 3 (none).");
            A = ewz.M();
            try
            {
                Follow(method, target, posting);
            }
            finally
            {
                A = null;
            }
        }

        private void Follow(string method, string target, bool posting)
        {
            for (int hops = 0; ; hops++)
            {
                Uri address = Parse(target);
                url = target;
                statusLine = responseHeaders = "";
                responseBody = new MemoryStream();
                Os(address.Host);
                Ur(address.Port);
                nC(address.Scheme == "https");
                OW(true);
                string location;
                int status;
                try
                {
                    Send(method, posting);
                    status = Receive(method == "HEAD", out location);
                }
                finally
                {
                    OW(false);
                }
                bool redirect = status == 301 || status == 302 || status == 303 || status == 307 || status == 308;
                if (redirect && location.Length > 0 && handleRedirects && followRedirects != 0 && hops < 10)
                {
                    Uri next = new Uri(address, location);
                    if (followRedirects == 2 && next.Scheme != address.Scheme) throw new ewr(status, "HTTP redirect to a different scheme: " + statusLine);
                    bool[] allowed = { true };
                    QJ(next.AbsoluteUri, allowed);
                    if (allowed[0])
                    {
                        target = next.AbsoluteUri;
                        if (status == 303 || ((status == 301 || status == 302) && method == "POST"))
                        {
                            method = "GET";
                            posting = false;
                        }
                        continue;
                    }
                }
                if (status >= 400) throw new ewr(status, "HTTP protocol error. " + statusLine);
                return;
            }
        }

        private void Send(string method, bool posting)
        {
            byte[] head = z(method);
            vky = head;
            k(head, 0, head.Length, 3);
            Qf(0, head);
            if (!posting) return;
            FireStartTransfer(0);
            long sent = 0;
            long total = postStream != null ? -1 : postData.Length;
            if (postStream == null)
            {
                for (int at = 0; at < postData.Length; at += 65536)
                {
                    int count = Math.Min(65536, postData.Length - at);
                    k(postData, at, count, 3);
                    sent += count;
                    byte[] piece = new byte[count];
                    Array.Copy(postData, at, piece, 0, count);
                    FireTransfer(0, sent, (int)(sent * 100 / Math.Max(total, 1)), piece);
                }
            }
            else
            {
                byte[] chunk = new byte[65536];
                int count;
                while ((count = postStream.Af(chunk, 0, chunk.Length)) > 0)
                {
                    k(chunk, 0, count, 3);
                    sent += count;
                    byte[] piece = new byte[count];
                    Array.Copy(chunk, piece, count);
                    FireTransfer(0, sent, 0, piece);
                }
            }
            FireEndTransfer(0);
        }

        // ---- reply parsing ----

        private byte[] buffer = new byte[0];
        private bool closed;

        private bool Fill()
        {
            if (closed) return false;
            byte[] chunk = new byte[65536];
            int count = ReadSome(chunk);
            if (count <= 0)
            {
                closed = true;
                return false;
            }
            byte[] joined = new byte[buffer.Length + count];
            Array.Copy(buffer, joined, buffer.Length);
            Array.Copy(chunk, 0, joined, buffer.Length, count);
            buffer = joined;
            return true;
        }

        private byte[] Take(int count)
        {
            byte[] part = new byte[count];
            Array.Copy(buffer, part, count);
            byte[] rest = new byte[buffer.Length - count];
            Array.Copy(buffer, count, rest, 0, rest.Length);
            buffer = rest;
            return part;
        }

        private string Line()
        {
            while (true)
            {
                for (int i = 0; i + 1 < buffer.Length; i++)
                {
                    if (buffer[i] == 13 && buffer[i + 1] == 10)
                    {
                        string line = Encoding.ASCII.GetString(buffer, 0, i);
                        Take(i + 2);
                        return line;
                    }
                }
                if (!Fill()) throw new ewr(1120, "Connection dropped by remote host before the reply was complete.");
            }
        }

        /// <summary>Reads the reply: status line, headers (a 1xx reply is skipped), then the body; returns the status code.</summary>
        private int Receive(bool headOnly, out string location)
        {
            buffer = new byte[0];
            closed = false;
            int status;
            List<KeyValuePair<string, string>> fields;
            do
            {
                statusLine = Line();
                string[] parts = statusLine.Split(' ');
                if (parts.Length < 2 || !parts[0].StartsWith("HTTP/", StringComparison.Ordinal) || !int.TryParse(parts[1], out status))
                    throw new ewr(151, "HTTP protocol error: invalid status line: " + statusLine);
                fields = new List<KeyValuePair<string, string>>();
                StringBuilder block = new StringBuilder();
                string line;
                while ((line = Line()).Length > 0)
                {
                    block.Append(line).Append("\r\n");
                    int colon = line.IndexOf(':');
                    if (colon > 0) fields.Add(new KeyValuePair<string, string>(line.Substring(0, colon).Trim(), line.Substring(colon + 1).Trim()));
                }
                responseHeaders = block.ToString();
            }
            while (status >= 100 && status < 200);

            location = "";
            long length = -1;
            bool chunked = false;
            foreach (KeyValuePair<string, string> field in fields)
            {
                FireHeader(field.Key, field.Value);
                if (ewa.UT(field.Key, "Location")) location = field.Value;
                else if (ewa.UT(field.Key, "Content-Length")) long.TryParse(field.Value, out length);
                else if (ewa.UT(field.Key, "Transfer-Encoding")) chunked = field.Value.IndexOf("chunked", StringComparison.OrdinalIgnoreCase) >= 0;
                else if (ewa.UT(field.Key, "Set-Cookie")) Cookie(field.Value);
            }
            if (headOnly || status == 204 || status == 304) return status;

            FireStartTransfer(1);
            long received = 0;
            if (chunked)
            {
                while (true)
                {
                    string sizeLine = Line();
                    int semicolon = sizeLine.IndexOf(';');
                    long size = long.Parse((semicolon >= 0 ? sizeLine.Substring(0, semicolon) : sizeLine).Trim(), NumberStyles.HexNumber);
                    if (size == 0) break;
                    while (size > 0)
                    {
                        if (buffer.Length == 0 && !Fill()) throw new ewr(1120, "Connection dropped by remote host in the reply body.");
                        byte[] piece = Take((int)Math.Min(size, buffer.Length));
                        size -= piece.Length;
                        received = Body(piece, received, -1, false);
                    }
                    Line();
                }
                while (Line().Length > 0) { }
                received = Body(ewY.h, received, -1, true);
            }
            else
            {
                while (length < 0 || received < length)
                {
                    if (buffer.Length == 0 && !Fill())
                    {
                        if (length >= 0) throw new ewr(1120, "Connection dropped by remote host in the reply body.");
                        break;
                    }
                    int count = length < 0 ? buffer.Length : (int)Math.Min(buffer.Length, length - received);
                    byte[] piece = Take(count);
                    bool last = length >= 0 && received + count >= length;
                    received = Body(piece, received, length, last);
                }
                if (length < 0 || received == 0) Body(ewY.h, received, length, true);
            }
            FireEndTransfer(1);
            return status;
        }

        private long Body(byte[] piece, long received, long length, bool last)
        {
            received += piece.Length;
            int keep = bodyLimit > 0 ? (int)Math.Max(0, Math.Min(piece.Length, bodyLimit - responseBody.Length)) : piece.Length;
            responseBody.Write(piece, 0, keep);
            Qv(piece, last);
            if (piece.Length > 0) FireTransfer(1, received, length > 0 ? (int)(received * 100 / length) : 0, piece);
            return received;
        }

        /// <summary>Reports a Set-Cookie header: name=value; Expires=...; Domain=...; Path=...; Secure.</summary>
        private void Cookie(string header)
        {
            string[] parts = header.Split(';');
            int equals = parts[0].IndexOf('=');
            if (equals <= 0) return;
            string expires = "", domain = "", path = "";
            bool secure = false;
            for (int i = 1; i < parts.Length; i++)
            {
                string part = parts[i].Trim();
                int at = part.IndexOf('=');
                string name = at > 0 ? part.Substring(0, at).Trim() : part;
                string value = at > 0 ? part.Substring(at + 1).Trim() : "";
                if (ewa.UT(name, "Expires")) expires = value;
                else if (ewa.UT(name, "Domain")) domain = value;
                else if (ewa.UT(name, "Path")) path = value;
                else if (ewa.UT(name, "Secure")) secure = true;
            }
            nsoftware.IPWorksEDI.HTTPCookie cookie = new nsoftware.IPWorksEDI.HTTPCookie(parts[0].Substring(0, equals).Trim(), parts[0].Substring(equals + 1).Trim());
            cookie.expires = expires;
            cookie.domain = domain;
            cookie.path = path;
            cookie.secure = secure;
            for (int i = cookies.Count - 1; i >= 0; i--)
            {
                nsoftware.IPWorksEDI.HTTPCookie old = (nsoftware.IPWorksEDI.HTTPCookie)cookies[i];
                if (old.name == cookie.name && old.domain == domain && old.path == path) cookies.RemoveAt(i);
            }
            cookies.Add(cookie);
            d(cookie.name, cookie.value, expires, domain, path, secure);
            FireSetCookie(cookie.name, cookie.value, expires, domain, path, secure);
        }

        // ---- events (the engines override them) ----

        /// <summary>The request head just sent (direction 0).</summary>
        public virtual void Qf(int direction, byte[] data)
        {
            Ws(3, Encoding.ASCII.GetString(data), "Request");
        }

        /// <summary>A header field of the reply.</summary>
        public virtual void FireHeader(string field, string value)
        {
            Ws(3, field + ": " + value, "Header");
        }

        /// <summary>A redirect to location; set accept[0] to false to stop there.</summary>
        public virtual void QJ(string location, bool[] accept)
        {
            Ws(2, "Redirect to " + location, "Info");
        }

        /// <summary>A cookie the server set.</summary>
        public virtual void d(string name, string value, string expires, string domain, string path, bool secure)
        {
            Ws(3, "Cookie " + name + "=" + value, "Info");
        }

        /// <summary>The same cookie, for engines in which d names a field (Bwx: the message properties).</summary>
        public virtual void FireSetCookie(string name, string value, string expires, string domain, string path, bool secure)
        {
        }

        public virtual void FireStartTransfer(int direction)
        {
            Ws(2, (direction == 0 ? "Sending" : "Receiving") + " the body.", "Info");
        }

        public virtual void FireEndTransfer(int direction)
        {
            Ws(2, (direction == 0 ? "Sent" : "Received") + " the body.", "Info");
        }

        public virtual void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
        {
            Ws(3, (direction == 0 ? "Sent " : "Received ") + bytesTransferred + " bytes.", "Data");
        }

        /// <summary>A log line (from the engine or a helper, e.g. the Kerberos client).</summary>
        public void H(int level, string message, string logType)
        {
            if (OJ() >= level) Ws(level, message, logType);
        }
    }
}
