using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace alviVia
{
    /// <summary>
    /// The sync engines' TCP client connection (MLLP, HTTP, POP ...): a TcpClient to the remote
    /// host and port, optionally through a firewall (HTTP CONNECT tunnel, SOCKS 4 or 5) and over
    /// TLS (SslStream). SSL start modes: 0 automatic (TLS from the start when SSL is enabled),
    /// 1 implicit, 2 explicit (left to the protocol), 3 none. Data is sent with UY / UM / UH / Ud;
    /// received data is delivered to Qv while the engine pumps events (Tf / vb): per line when
    /// line mode is on (nt, UL), in pieces of at most Uz bytes, and only while accepting data (UC).
    /// A connection opened with V (or taken over from a listener with Uf) is announced (QO) on
    /// the next pump, so the protocol can set up its side first. The events are virtual methods
    /// the protocol engines override.
    /// </summary>
    internal partial class exd : egJ
    {
        /// <summary>Whether a stream handed to UH is closed once it has been sent.</summary>
        public bool l = true;

        private TcpClient client;
        private Stream stream;
        private SslStream tls;
        private string remoteHost = "";
        private int remotePort;
        /// <summary>The local address set for the connection ("" for any).</summary>
        protected internal string vor = "";
        /// <summary>The TLS state: 0 none, 2 negotiated.</summary>
        protected internal int vqp;
        /// <summary>Whether TLS runs as the server side (a connection a server accepted), and whether it then asks the client for a certificate.</summary>
        protected internal bool tlsServer, tlsAskClient;
        /// <summary>When the connection was last active (see Tx).</summary>
        protected DateTime idleSince = DateTime.UtcNow;
        private string tlsHost = "";
        private bool acceptData = true;
        private int maxChunk;
        private bool lineMode;
        private byte[] eol = new byte[0];
        private byte[] pending = new byte[0];
        private bool openPending;
        private bool adopted;
        private int localPort;
        private bool keepAlive;
        private etK firewall = new etK();
        private bool sslEnabled;
        private int sslProvider;
        private int sslStartMode;
        private etP sslCert;
        private etP acceptServerCert;
        private etP serverCert;
        private bool acceptAny;
        private int logLevel = 1;
        private readonly byte[] buffer = new byte[65536];

        public exd(object owner, object context) : base(context)
        {
        }

        // ---- settings ----

        /// <summary>Whether the connection is open.</summary>
        public bool vJ()
        {
            return client != null && stream != null;
        }

        /// <summary>Connects (true) or disconnects (false).</summary>
        public void OW(bool connect)
        {
            if (connect) Connect(true);
            else Disconnect(0, "Disconnected.");
        }

        /// <summary>The remote host.</summary>
        public virtual string Ue() { return remoteHost; }

        public virtual void Os(string host) { remoteHost = host ?? ""; }

        /// <summary>The remote port.</summary>
        public int Ok() { return remotePort; }

        public void Ur(int port) { remotePort = port; }

        /// <summary>The local address the connection is made from ("" for any).</summary>
        public string UI()
        {
            if (client != null && client.Client != null && client.Client.LocalEndPoint is IPEndPoint)
                return ((IPEndPoint)client.Client.LocalEndPoint).Address.ToString();
            return vor;
        }

        public void Oh(string host) { vor = host ?? ""; }

        /// <summary>The local port the connection is made from (0: any).</summary>
        public virtual int Uy()
        {
            if (client != null && client.Client != null && client.Client.LocalEndPoint is IPEndPoint)
                return ((IPEndPoint)client.Client.LocalEndPoint).Port;
            return localPort;
        }

        /// <summary>Sets the local port the connection is made from (0: any); not while connected.</summary>
        public virtual void OZ(int port)
        {
            if (vJ()) throw new ewr(113, "Cannot change LocalPort while connected.");
            localPort = port;
        }

        /// <summary>Whether the connection sends TCP keep-alives.</summary>
        public bool vf() { return keepAlive; }

        public void Ov(bool enabled)
        {
            keepAlive = enabled;
            if (client != null && client.Client != null) client.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, enabled);
        }

        /// <summary>The firewall settings.</summary>
        public etK OM() { return firewall; }

        public void UV(etK value) { firewall = value ?? new etK(); }

        /// <summary>Whether TLS is used.</summary>
        public bool Ei() { return sslEnabled; }

        public void nC(bool enabled) { sslEnabled = enabled; }

        /// <summary>The TLS provider (only the platform's is available).</summary>
        public int Er() { return sslProvider; }

        public void nY(int provider) { sslProvider = provider; }

        /// <summary>The SSL start mode (see the class notes).</summary>
        public virtual int UA() { return sslStartMode; }

        public virtual void Of(int mode) { sslStartMode = mode; }

        /// <summary>The client certificate offered to the server.</summary>
        public virtual etP UQ() { return sslCert; }

        public virtual void Op(etP certificate) { sslCert = certificate; }

        /// <summary>The server certificate accepted whatever its chain.</summary>
        public virtual etP UW() { return acceptServerCert; }

        public virtual void OJ(etP certificate) { acceptServerCert = certificate; }

        /// <summary>The certificate the server presented.</summary>
        public virtual etP UK() { return serverCert; }

        /// <summary>Whether any server certificate is accepted.</summary>
        public bool OE() { return acceptAny; }

        public void Un(bool value) { acceptAny = value; }

        /// <summary>The log level: 0 none, 1 info, 2 verbose, 3 debug.</summary>
        public virtual int OJ() { return logLevel; }

        public virtual void TG(int level) { logLevel = level; }

        // ---- connection ----

        /// <summary>
        /// Connects (true) or disconnects (false) like OW, but announces the new connection (QO) on
        /// the next pump; a socket taken over with Uf is used instead of connecting. abort closes
        /// with a reset rather than a graceful close.
        /// </summary>
        public void V(bool connect, bool abort)
        {
            if (!connect)
            {
                if (abort && client != null) client.Client.LingerState = new LingerOption(true, 0);
                Disconnect(0, "Disconnected.");
                return;
            }
            if (adopted)
            {
                adopted = false;
                try
                {
                    if (sslStartMode == 1 || (sslStartMode == 0 && sslEnabled)) StartTls();
                }
                catch (Exception)
                {
                    Drop();
                    throw;
                }
                openPending = true;
                return;
            }
            Connect(false);
        }

        /// <summary>Takes over a socket a listener accepted as this connection (announced by V(true, ...)).</summary>
        public void Uf(Socket socket)
        {
            client = new TcpClient { Client = socket };
            stream = new NetworkStream(socket, true);
            int timeout = B() * 1000;
            if (timeout > 0) stream.ReadTimeout = stream.WriteTimeout = timeout;
            adopted = true;
            Tx(0);
        }

        private void Connect(bool announce)
        {
            if (vJ()) return;
            if (remoteHost.Length == 0) throw new ewr(101, "No remote host specified.");
            int timeout = B() * 1000;
            bool viaFirewall = firewall.k() != 0 && firewall.w().Length > 0;
            string host = viaFirewall ? firewall.w() : remoteHost;
            int port = viaFirewall ? firewall.n() : remotePort;
            IPAddress v6 = V6(host);
            TcpClient connection = vor.Length > 0 || localPort > 0
                ? new TcpClient(new IPEndPoint(vor.Length > 0 ? Dns.GetHostAddresses(vor)[0] : v6 != null ? IPAddress.IPv6Any : IPAddress.Any, localPort))
                : v6 != null ? new TcpClient(AddressFamily.InterNetworkV6) : new TcpClient();
            if (keepAlive) connection.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
            try
            {
                IAsyncResult attempt = v6 != null ? connection.BeginConnect(v6, port, null, null) : connection.BeginConnect(host, port, null, null);
                if (!attempt.AsyncWaitHandle.WaitOne(timeout > 0 ? timeout : Timeout.Infinite))
                    throw new ewr(301, "Timeout while connecting to " + host + ":" + port + ".");
                connection.EndConnect(attempt);
                Stream network = connection.GetStream();
                if (timeout > 0) network.ReadTimeout = network.WriteTimeout = timeout;
                if (viaFirewall) Traverse(network);
                client = connection;
                stream = network;
                if (sslStartMode == 1 || (sslStartMode == 0 && sslEnabled)) StartTls();
            }
            catch (SocketException ex)
            {
                connection.Close();
                client = null;
                stream = null;
                throw new ewr(ex, ex.ErrorCode, "Cannot connect to " + host + ":" + port + ": " + ex.Message);
            }
            catch (Exception)
            {
                connection.Close();
                client = null;
                stream = null;
                tls = null;
                vqp = 0;
                throw;
            }
            firewall.GM(viaFirewall);
            Tx(0);
            if (announce) Announce();
            else openPending = true;
        }

        private void Announce()
        {
            openPending = false;
            if (logLevel >= 1) Ws(1, "Connected to " + remoteHost + ":" + remotePort + ".", "Info");
            QO(0, "OK");
            Av("Connected", 0, "OK", "");
        }

        /// <summary>
        /// Starts TLS on the open connection now (explicit TLS, after the protocol agreed to it),
        /// then reports the connection as opened again (QO), for the protocol to go on over TLS.
        /// </summary>
        public void nK(int role)
        {
            if (!vJ()) throw new ewr(1117, "Action impossible while not connected.");
            StartTls();
            QO(0, "TLS negotiated.");
        }

        /// <summary>The host name the server's TLS certificate is checked against (the remote host unless set apart).</summary>
        public string H()
        {
            return tlsHost.Length > 0 ? tlsHost : remoteHost;
        }

        /// <summary>Sets the host name the server's TLS certificate is checked against.</summary>
        public void C(string host)
        {
            tlsHost = host ?? "";
        }

        /// <summary>Opens the way to the remote host through the firewall (1 tunnel, 2 SOCKS 4, 3 SOCKS 5).</summary>
        private void Traverse(Stream network)
        {
            int type = firewall.k();
            if (type == 1)
            {
                string target = remoteHost + ":" + remotePort;
                string request = "CONNECT " + target + " HTTP/1.1\r\nHost: " + target + "\r\n"
                    + (firewall.j().Length > 0 ? "Proxy-Authorization: Basic " + firewall.j() + "\r\n" : "") + "\r\n";
                byte[] bytes = Encoding.ASCII.GetBytes(request);
                network.Write(bytes, 0, bytes.Length);
                StringBuilder reply = new StringBuilder();
                while (!reply.ToString().EndsWith("\r\n\r\n", StringComparison.Ordinal))
                {
                    int b = network.ReadByte();
                    if (b < 0) break;
                    reply.Append((char)b);
                }
                string status = reply.ToString();
                string[] first = status.Split(new[] { "\r\n" }, StringSplitOptions.None)[0].Split(' ');
                if (first.Length < 2 || first[1] != "200") throw new ewr(272, "Firewall error: " + status.Split('\r')[0]);
                return;
            }
            IPAddress address;
            if (type == 2)
            {
                if (!IPAddress.TryParse(remoteHost, out address)) address = Dns.GetHostAddresses(remoteHost)[0];
                MemoryStream request = new MemoryStream();
                request.WriteByte(4);
                request.WriteByte(1);
                request.WriteByte((byte)(remotePort >> 8));
                request.WriteByte((byte)remotePort);
                request.Write(address.GetAddressBytes(), 0, 4);
                byte[] user = Encoding.ASCII.GetBytes(firewall.X());
                request.Write(user, 0, user.Length);
                request.WriteByte(0);
                network.Write(request.ToArray(), 0, (int)request.Length);
                byte[] reply = ReadExactly(network, 8);
                if (reply[1] != 90) throw new ewr(273, "SOCKS 4 request rejected (" + reply[1] + ").");
                return;
            }
            if (type != 3) throw new ewr(271, "Unsupported firewall type " + type + ".");
            bool login = firewall.X().Length > 0;
            network.Write(login ? new byte[] { 5, 2, 0, 2 } : new byte[] { 5, 1, 0 }, 0, login ? 4 : 3);
            byte[] method = ReadExactly(network, 2);
            if (method[1] == 2)
            {
                byte[] user = Encoding.UTF8.GetBytes(firewall.X()), password = Encoding.UTF8.GetBytes(firewall.L());
                MemoryStream auth = new MemoryStream();
                auth.WriteByte(1);
                auth.WriteByte((byte)user.Length);
                auth.Write(user, 0, user.Length);
                auth.WriteByte((byte)password.Length);
                auth.Write(password, 0, password.Length);
                network.Write(auth.ToArray(), 0, (int)auth.Length);
                if (ReadExactly(network, 2)[1] != 0) throw new ewr(273, "SOCKS 5 authentication failed.");
            }
            else if (method[1] != 0) throw new ewr(273, "SOCKS 5 server accepts none of the offered methods.");
            byte[] name = Encoding.ASCII.GetBytes(remoteHost);
            MemoryStream connect = new MemoryStream();
            connect.Write(new byte[] { 5, 1, 0, 3, (byte)name.Length }, 0, 5);
            connect.Write(name, 0, name.Length);
            connect.WriteByte((byte)(remotePort >> 8));
            connect.WriteByte((byte)remotePort);
            network.Write(connect.ToArray(), 0, (int)connect.Length);
            byte[] head = ReadExactly(network, 4);
            if (head[1] != 0) throw new ewr(273, "SOCKS 5 request rejected (" + head[1] + ").");
            int rest = head[3] == 1 ? 4 : head[3] == 4 ? 16 : ReadExactly(network, 1)[0];
            ReadExactly(network, rest + 2);
        }

        private static byte[] ReadExactly(Stream network, int count)
        {
            byte[] data = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = network.Read(data, read, count - read);
                if (n <= 0) throw new ewr(273, "The firewall closed the connection.");
                read += n;
            }
            return data;
        }

        private void StartTls()
        {
            X509Certificate2 own = ToX509(sslCert);
            tls = tlsServer ? new SslStream(stream, false, (sender, certificate, chain, errors) => true) : new SslStream(stream, false, CheckServer);
            X509CertificateCollection mine = new X509CertificateCollection();
            if (own != null) mine.Add(own);
            try
            {
                if (!tlsServer) tls.AuthenticateAsClient(H(), mine, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
                else if (own == null) throw new ewr(270, "No server certificate (SSLCert) for TLS.");
                else tls.AuthenticateAsServer(own, tlsAskClient, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
            }
            catch (AuthenticationException ex)
            {
                throw new ewr(ex, 270, "TLS handshake failed: " + ex.Message);
            }
            stream = tls;
            vqp = 2;
            FireSSLStatus("TLS established: " + tls.SslProtocol + ", " + tls.CipherAlgorithm + " " + tls.CipherStrength + " bits.");
        }

        private bool CheckServer(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
        {
            byte[] encoded = certificate.GetRawCertData();
            serverCert = new etP(encoded);
            bool[] accept = { acceptAny || errors == SslPolicyErrors.None
                || (UW() != null && ewa.UO(encoded, UW().vx())) };
            FireSSLServerAuthentication(encoded, serverCert.Ul(), serverCert.Um(), errors == SslPolicyErrors.None ? "OK" : errors.ToString(), accept);
            return accept[0];
        }

        /// <summary>The client certificate with its private key, loaded from the certificate's store when that is a PFX.</summary>
        private static X509Certificate2 ToX509(etP certificate)
        {
            if (certificate == null) return null;
            byte[] store = certificate.vv();
            if (certificate.vd() == 2) return new X509Certificate2(ewa.Bq(store), certificate.vU(), X509KeyStorageFlags.Exportable);
            if (certificate.vd() == 3) return new X509Certificate2(store, certificate.vU(), X509KeyStorageFlags.Exportable);
            return new X509Certificate2(certificate.vh());
        }

        private void Disconnect(int code, string description)
        {
            if (client == null) return;
            bool announced = !openPending && !adopted;
            Drop();
            if (!announced) return;
            if (logLevel >= 1) Ws(1, "Disconnected: " + description, "Info");
            QU(code, description);
            Av("Disconnected", code, description, "");
        }

        /// <summary>Ends TLS on the connection (its closing alert goes out) before the connection itself closes.</summary>
        public void EL()
        {
            try
            {
                if (tls != null) tls.Close();
            }
            catch (IOException)
            {
            }
        }

        /// <summary>Closes the connection without events.</summary>
        private void Drop()
        {
            try
            {
                if (tls != null) tls.Close();
                if (client != null) client.Close();
            }
            finally
            {
                client = null;
                stream = null;
                tls = null;
                vqp = 0;
                openPending = adopted = false;
                pending = new byte[0];
                firewall.GM(false);
            }
        }

        // ---- data ----

        /// <summary>Drops received data not delivered yet (before a new exchange).</summary>
        public void o()
        {
            pending = new byte[0];
        }

        /// <summary>Sends data.</summary>
        public void UY(byte[] data)
        {
            UM(data);
        }

        /// <summary>Sends data (used for replies sent from inside the receive path).</summary>
        public void UM(byte[] data)
        {
            k(data, 0, data.Length, 3);
        }

        /// <summary>Sends count bytes of data from offset; the send is logged at logAt (see TG) and up.</summary>
        public void k(byte[] data, int offset, int count, int logAt)
        {
            if (!vJ()) throw new ewr(1117, "Action impossible while not connected.");
            try
            {
                stream.Write(data, offset, count);
                stream.Flush();
            }
            catch (IOException ex)
            {
                Disconnect(1120, ex.Message);
                throw new ewr(ex, 1120, "Connection dropped by remote host: " + ex.Message);
            }
            Tx(0);
            if (logLevel >= logAt) Ws(logAt, "Sent " + count + " bytes.", "Data");
        }

        /// <summary>The size of the connection's send buffer, in bytes (0 when not connected).</summary>
        public int yg()
        {
            return client != null && client.Client != null ? client.Client.SendBufferSize : 0;
        }

        /// <summary>Records activity: the connection has been idle for the given seconds (0: active now).</summary>
        public virtual void Tx(int idleSeconds)
        {
            idleSince = DateTime.UtcNow.AddSeconds(-idleSeconds);
        }

        /// <summary>Whether received data is read and delivered (false holds it back until set again).</summary>
        public void UC(bool accept)
        {
            acceptData = accept;
        }

        /// <summary>The most bytes one delivery (Qv) carries (0: no limit).</summary>
        public void Uz(int size)
        {
            maxChunk = size;
        }

        /// <summary>Line mode: data is delivered a line at a time, without its end-of-line bytes (UL); a line longer than Uz comes in pieces, the last one marked complete.</summary>
        public void nt(bool lines)
        {
            lineMode = lines;
        }

        /// <summary>The end-of-line bytes of line mode (none: data is delivered as it comes).</summary>
        public void UL(byte[] endOfLine)
        {
            eol = endOfLine ?? new byte[0];
        }

        /// <summary>The end-of-line bytes of line mode (what a complete line had at its end).</summary>
        public byte[] yE()
        {
            return eol;
        }

        /// <summary>Reads received data directly (bypassing Qv), waiting up to the timeout; 0 when the peer closed.</summary>
        protected int ReadSome(byte[] target)
        {
            if (pending.Length > 0)
            {
                int count = Math.Min(pending.Length, target.Length);
                Array.Copy(pending, target, count);
                byte[] rest = new byte[pending.Length - count];
                Array.Copy(pending, count, rest, 0, rest.Length);
                pending = rest;
                return count;
            }
            if (!vJ()) return 0;
            try
            {
                int read = stream.Read(target, 0, target.Length);
                Tx(0);
                return read;
            }
            catch (IOException ex)
            {
                Disconnect(1120, ex.Message);
                throw new ewr(ex, 301, "Timeout or connection dropped while reading: " + ex.Message);
            }
        }

        /// <summary>Sends what the stream holds, to its end; the stream is closed afterwards when l is set.</summary>
        public void UH(BSi source)
        {
            byte[] chunk = new byte[65536];
            try
            {
                int count;
                while ((count = source.Af(chunk, 0, chunk.Length)) > 0)
                {
                    byte[] piece = new byte[count];
                    Array.Copy(chunk, piece, count);
                    UM(piece);
                }
            }
            finally
            {
                if (l) source.vQ();
            }
        }

        /// <summary>Sends a file.</summary>
        public void Ud(string path)
        {
            if (!File.Exists(path)) throw new ewr(303, "Could not find file '" + path + "'.");
            UH(new BSS(path));
        }

        /// <summary>
        /// Services the connection: announces a connection opened since the last pump, then (while
        /// accepting data) waits up to interval milliseconds (at least one) for data, delivers what
        /// arrives to Qv, notices a close by the remote host, then throws an error an event
        /// handler raised.
        /// </summary>
        internal override void Tf(int interval)
        {
            if (openPending) Announce();
            if (!vJ() || !acceptData)
            {
                base.Tf(interval);
                return;
            }
            try
            {
                Deliver();
                bool more = vJ() && acceptData && client.Client.Poll(Math.Max(interval, 1) * 1000, SelectMode.SelectRead);
                while (more)
                {
                    int count = stream.Read(buffer, 0, buffer.Length);
                    if (count <= 0)
                    {
                        Deliver();
                        Disconnect(0, "Connection closed by remote host.");
                        break;
                    }
                    byte[] joined = new byte[pending.Length + count];
                    Array.Copy(pending, joined, pending.Length);
                    Array.Copy(buffer, 0, joined, pending.Length, count);
                    pending = joined;
                    Tx(0);
                    Deliver();
                    more = vJ() && acceptData && (count == buffer.Length || client.Available > 0);
                }
            }
            catch (IOException ex)
            {
                if (!(ex.InnerException is SocketException) || ((SocketException)ex.InnerException).SocketErrorCode != SocketError.TimedOut)
                    Disconnect(1120, "Connection dropped by remote host: " + ex.Message);
            }
            catch (ObjectDisposedException)
            {
                Disconnect(1120, "Connection dropped by remote host.");
            }
            i();
        }

        /// <summary>Hands the received data on to Qv: whole lines in line mode, pieces of at most Uz bytes.</summary>
        private void Deliver()
        {
            while (pending.Length > 0 && acceptData)
            {
                int size = pending.Length;
                bool complete = true;
                int skip = 0;
                if (lineMode && eol.Length > 0)
                {
                    int end = Find(pending, eol);
                    if (end >= 0 && (maxChunk <= 0 || end <= maxChunk))
                    {
                        size = end;
                        skip = eol.Length;
                    }
                    else if (end < 0 && (maxChunk <= 0 || pending.Length < maxChunk)) return;
                    else
                    {
                        size = maxChunk;
                        complete = false;
                    }
                }
                else if (maxChunk > 0 && size > maxChunk)
                {
                    size = maxChunk;
                    complete = false;
                }
                byte[] piece = new byte[size];
                Array.Copy(pending, piece, size);
                byte[] rest = new byte[pending.Length - size - skip];
                Array.Copy(pending, size + skip, rest, 0, rest.Length);
                pending = rest;
                Qv(piece, complete);
            }
        }

        private static int Find(byte[] data, byte[] part)
        {
            for (int start = 0; start + part.Length <= data.Length; start++)
            {
                int matched = 0;
                while (matched < part.Length && data[start + matched] == part[matched]) matched++;
                if (matched == part.Length) return start;
            }
            return -1;
        }

        /// <summary>Connects to the remote host (protocol engines add their own steps).</summary>
        public virtual void vT()
        {
            OW(true);
        }

        /// <summary>Processes pending events (the connection's data and events).</summary>
        public void vc()
        {
            vb();
        }

        /// <summary>Interrupts the operation in progress.</summary>
        public virtual void OZ()
        {
            vs();
        }

        /// <summary>Tears the connection down, without a graceful close (disposing is true when the owner is disposed).</summary>
        public override void Te(bool disposing)
        {
            V(false, true);
            base.Te(disposing);
        }

        /// <summary>Closes any connection and restores the defaults.</summary>
        public virtual void vm()
        {
            Disconnect(0, "Reset.");
            remoteHost = vor = "";
            remotePort = localPort = 0;
            keepAlive = false;
            firewall = new etK();
            sslEnabled = acceptAny = false;
            sslProvider = sslStartMode = 0;
            sslCert = acceptServerCert = serverCert = null;
            tlsHost = "";
            acceptData = l = true;
            maxChunk = 0;
            lineMode = false;
            eol = new byte[0];
        }

        // ---- events (the protocol engines override them) ----

        /// <summary>Data arrived.</summary>
        public virtual void Qv(byte[] data, bool complete)
        {
        }

        /// <summary>The connection opened.</summary>
        public virtual void QO(int code, string description)
        {
        }

        /// <summary>The connection closed.</summary>
        public virtual void QU(int code, string description)
        {
        }

        /// <summary>A step of the connection (such as "Connected" or "Disconnected").</summary>
        public virtual void Av(string connectionEvent, int statusCode, string description, string extra)
        {
        }

        /// <summary>A log line.</summary>
        public virtual void Ws(int level, string message, string logType)
        {
        }

        /// <summary>A TLS status message.</summary>
        public virtual void FireSSLStatus(string message)
        {
        }

        /// <summary>The server's certificate, with the decision to accept it, which the handler may change.</summary>
        public virtual void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
        {
        }
    }
}
