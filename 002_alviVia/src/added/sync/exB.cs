using System;
using System.Collections;
using System.Net.Sockets;

namespace alviVia
{
    /// <summary>
    /// A TCP server: listens (exf), asks the engine whether to take each incoming connection
    /// (Wc), makes the engine's connection object for it (Qp, an etJ) under a new id, and while
    /// pumping events services every connection, reporting each one connected (Wb) and
    /// disconnected (WA). The connections are kept by id (gp / j).
    /// </summary>
    internal class exB : exf
    {
        private readonly Hashtable connections = new Hashtable();
        private int lastId;
        private int defaultTimeout = 60;
        private bool authenticateClients;

        public exB(object owner, object context) : base(context)
        {
        }

        /// <summary>The connections, by id.</summary>
        protected internal IDictionary s
        {
            get { return connections; }
        }

        /// <summary>The connections, by id.</summary>
        public IDictionary gp()
        {
            return connections;
        }

        /// <summary>The connection with the id (null when there is none).</summary>
        public exd j(object connectionId)
        {
            return connectionId == null ? null : (exd)connections[connectionId.ToString()];
        }

        /// <summary>Starts listening.</summary>
        public void X()
        {
            OQ(true);
        }

        /// <summary>Stops listening (the connections stay).</summary>
        public void R()
        {
            OQ(false);
        }

        /// <summary>Closes the connection with the id.</summary>
        public void Y(string connectionId)
        {
            exd connection = j(connectionId);
            if (connection == null) throw new ewr(126, "Invalid connection Id.");
            connection.OW(false);
        }

        /// <summary>Interrupts the operation in progress on the connection with the id.</summary>
        public void R(string connectionId)
        {
            exd connection = j(connectionId);
            if (connection == null) throw new ewr(126, "Invalid connection Id.");
            connection.OZ();
        }

        /// <summary>Shuts down: stops listening and closes every connection.</summary>
        public new void V()
        {
            R();
            foreach (string id in new ArrayList(connections.Keys))
            {
                ((exd)connections[id]).OW(false);
                connections.Remove(id);
                WA(id, 0, "Disconnected.");
            }
        }

        /// <summary>The timeout, in seconds, each incoming connection starts with (0: none).</summary>
        public int Y()
        {
            return defaultTimeout;
        }

        /// <summary>Sets the timeout, in seconds, each incoming connection starts with (0: none).</summary>
        public void a(int seconds)
        {
            defaultTimeout = seconds;
        }

        /// <summary>Whether TLS connections ask the client for a certificate.</summary>
        public bool vI()
        {
            return authenticateClients;
        }

        /// <summary>Sets whether TLS connections ask the client for a certificate.</summary>
        public void Tp(bool ask)
        {
            authenticateClients = ask;
        }

        /// <summary>Makes the engine's object for an accepted connection.</summary>
        protected internal virtual exd Qp(Socket socket, string connectionId)
        {
            return new etJ(this, socket, vdz, connectionId);
        }

        /// <summary>A peer asks to connect: set accept[0] to false to refuse it.</summary>
        protected internal virtual void Wc(string address, int port, bool[] accept)
        {
        }

        /// <summary>A connection opened.</summary>
        protected internal virtual void Wb(string connectionId, int statusCode, string description)
        {
        }

        /// <summary>A connection closed.</summary>
        protected internal virtual void WA(string connectionId, int statusCode, string description)
        {
        }

        /// <summary>Serving a connection failed; the root reports it through FireError.</summary>
        protected internal virtual void WW(string connectionId, int errorCode, string description)
        {
            FireError(errorCode, description);
        }

        /// <summary>A connection is ready to send (ReadyToSend). The root has no listener: engines override it.</summary>
        public virtual void Ox(string connectionId)
        {
        }

        /// <summary>Takes an incoming connection when the engine accepts it; listening goes on.</summary>
        protected internal override bool OK(Socket socket)
        {
            bool[] accept = { true };
            Wc(ewz.C(socket), ewz.a(socket), accept);
            if (!accept[0]) return false;
            string id = (++lastId).ToString();
            connections[id] = Qp(socket, id);
            Wb(id, 0, "Connected.");
            return true;
        }

        /// <summary>Accepts waiting peers, then services each connection and drops the closed ones.</summary>
        internal override void Tf(int interval)
        {
            base.Tf(interval);
            ArrayList closed = new ArrayList();
            foreach (DictionaryEntry entry in new Hashtable(connections))
            {
                exd connection = (exd)entry.Value;
                try
                {
                    connection.Tf(0);
                }
                catch (ewr ex)
                {
                    WW((string)entry.Key, ex.E(), ex.Message);
                }
                if (!connection.vJ()) closed.Add(entry.Key);
            }
            foreach (string id in closed)
            {
                connections.Remove(id);
                WA(id, 0, "Disconnected.");
            }
        }

        /// <summary>Stops listening, closes every connection and restores the defaults.</summary>
        public override void vm()
        {
            R();
            foreach (exd connection in new ArrayList(connections.Values)) connection.OW(false);
            connections.Clear();
            base.vm();
        }
    }
}
