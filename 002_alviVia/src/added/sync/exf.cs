using System;
using System.Net;
using System.Net.Sockets;

namespace alviVia
{
    /// <summary>
    /// A TCP connection that can also wait for its peer: it listens on the local host and port
    /// (OQ / S, OZ / Uy) and, while the engine pumps events, hands each incoming socket to OK,
    /// which takes it over as the connection (the FTP data connection in active mode) or, in a
    /// server, as a new connection. The listener is a .NET TcpListener.
    /// </summary>
    internal class exf : exd
    {
        private TcpListener listener;
        private int localPort;

        public exf(object context) : base(null, context)
        {
        }

        /// <summary>Whether it is listening.</summary>
        public new bool S()
        {
            return listener != null;
        }

        /// <summary>Starts (true) or stops (false) listening on the local host and port.</summary>
        public virtual void OQ(bool listen)
        {
            if (!listen)
            {
                B(false);
                return;
            }
            if (listener != null) return;
            IPAddress address = IPAddress.Any;
            if (vor.Length > 0 && !IPAddress.TryParse(vor, out address)) address = Dns.GetHostAddresses(vor)[0];
            TcpListener started = new TcpListener(address, localPort);
            try
            {
                started.Start();
            }
            catch (SocketException ex)
            {
                throw new ewr(ex, ex.ErrorCode, "Cannot listen on port " + localPort + ": " + ex.Message);
            }
            listener = started;
        }

        /// <summary>Sets whether it keeps listening: false closes the listener (an accepted connection stays).</summary>
        public void B(bool listening)
        {
            if (listening)
            {
                OQ(true);
                return;
            }
            if (listener != null) listener.Stop();
            listener = null;
        }

        /// <summary>The local port: the one listened on while listening, else the one set (0: any free port).</summary>
        public override int Uy()
        {
            return listener != null ? ((IPEndPoint)listener.LocalEndpoint).Port : localPort;
        }

        /// <summary>Sets the local port to listen on (0: any free port).</summary>
        public override void OZ(int port)
        {
            if (listener != null) throw new ewr(106, "Cannot change LocalPort while listening.");
            localPort = port;
        }

        /// <summary>Sets whether the connection runs TLS.</summary>
        public void nQ(bool secure)
        {
            nC(secure);
        }

        /// <summary>Sets whether TLS starts only once the protocol asks for it (explicit), rather than on connecting.</summary>
        public void t(bool explicitStart)
        {
            Of(explicitStart ? 2 : 0);
        }

        /// <summary>Whether nothing is left to do: neither listening nor connected.</summary>
        protected internal virtual bool vv()
        {
            return listener == null && !vJ();
        }

        /// <summary>
        /// A peer connected to the listener: takes the socket over as this connection and stops
        /// listening. Returns whether the socket was taken (a refused one is closed).
        /// </summary>
        protected internal virtual bool OK(Socket socket)
        {
            Os(ewz.C(socket));
            Ur(ewz.a(socket));
            B(false);
            Uf(socket);
            V(true, false);
            return true;
        }

        /// <summary>Accepts a waiting peer, then services the connection.</summary>
        internal override void Tf(int interval)
        {
            if (listener != null && listener.Pending())
            {
                Socket socket = listener.AcceptSocket();
                if (!OK(socket)) socket.Close();
            }
            else if (listener != null && !vJ())
            {
                System.Threading.Thread.Sleep(Math.Max(interval, 1));
            }
            base.Tf(interval);
        }

        /// <summary>Tears the listener and the connection down.</summary>
        public override void Te(bool disposing)
        {
            B(false);
            base.Te(disposing);
        }
    }
}
