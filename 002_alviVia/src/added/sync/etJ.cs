using System.Net.Sockets;

namespace alviVia
{
    /// <summary>
    /// A connection a server engine (exB) accepted: the socket taken over, named by its connection
    /// id (A / S), announced (QO) on its first pump.
    /// </summary>
    internal class etJ : exM
    {
        /// <summary>The connection id.</summary>
        protected internal string A;

        public etJ(object server, Socket socket, object context, string connectionId) : base(server, context)
        {
            A = connectionId ?? "";
            exB listener = server as exB;
            if (listener != null)
            {
                // The connection starts with the server's settings: timeout, keep-alive and TLS
                // (as the server side, asking the client for a certificate when set).
                Tr(listener.Y());
                if (listener.vf()) socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
                nC(listener.Ei());
                Of(listener.UA());
                Op(listener.UQ());
                tlsServer = true;
                tlsAskClient = listener.vI();
            }
            Os(ewz.C(socket));
            Ur(ewz.a(socket));
            Uf(socket);
            V(true, false);
        }

        /// <summary>The connection id.</summary>
        public new string S()
        {
            return A;
        }

        /// <summary>The connection opened (it is announced on the first pump); the session starts (ve).</summary>
        public override void QO(int code, string description)
        {
            base.QO(code, description);
            ve();
        }

        /// <summary>Starts the session on the accepted connection. The root has no protocol: engines override it.</summary>
        public virtual void ve()
        {
        }

        /// <summary>Sets the stream a file sent on this connection is read from.</summary>
        public virtual void Th(BSi stream)
        {
            I = stream;
        }

        /// <summary>Whether the connection is ready to send (ReadyToSend): while it is open; engines with a session override it.</summary>
        public virtual bool Ul()
        {
            return vJ();
        }
    }
}
