using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// Base of the async server engines: listens on a local host and port (g / q), accepts
	/// connections, asks the engine whether to take each one (h), makes the engine's connection
	/// object for it (cy), keeps it under a connection id (vv / gk) with the default timeout and
	/// keep-alive set, and reports it connected (Z) and disconnected (cs). Connections are closed
	/// (R) or interrupted (q) by id; Shutdown (S) closes the listener and every connection. The SSL
	/// start mode of accepted connections is kept (bp / bc).
	/// </summary>
	internal class Sr : Md {
		/// <summary>The connections, by connection id.</summary>
		protected internal readonly Dictionary<object, object> emz = new Dictionary<object, object>();
		private TcpListener listener;
		private string localHost = "";
		private int localPort;
		private bool keepAlive;
		private int defaultTimeout;
		private int sslStartMode = 3;
		private int backlog = 5;
		private bool authenticateClients;
		private No sslCert;
		private int lastId;

		public Sr(object component, object settings) : base(settings) {
			bf();
		}

		/// <summary>Gives the settings their defaults; servers with other defaults override it.</summary>
		public virtual void bf() {
			localHost = "";
			localPort = 0;
			keepAlive = false;
			defaultTimeout = 0;
			sslStartMode = 3;
			authenticateClients = false;
		}

		/// <summary>Starts (true) or stops (false) listening.</summary>
		public virtual Task Qd(bool value) {
			return value ? g() : q();
		}

		/// <summary>The connections, by connection id.</summary>
		public Dictionary<object, object> vv() {
			return emz;
		}

		/// <summary>The connection with this id, or null.</summary>
		public AsyncTcpConnection gk(object connectionId) {
			lock (emz) {
				object connection;
				return connectionId != null && emz.TryGetValue(connectionId, out connection) ? (AsyncTcpConnection)connection : null;
			}
		}

		/// <summary>The timeout a new connection gets, in seconds.</summary>
		public new int D() {
			return defaultTimeout;
		}

		/// <summary>Sets the timeout a new connection gets, in seconds.</summary>
		public void a(int seconds) {
			defaultTimeout = seconds;
		}

		/// <summary>Whether accepted connections keep alive (TCP keep-alive).</summary>
		public bool Al() {
			return keepAlive;
		}

		/// <summary>Sets whether accepted connections keep alive.</summary>
		public void be(bool value) {
			keepAlive = value;
		}

		/// <summary>The SSL start mode of accepted connections (0 automatic, 1 implicit, 2 explicit, 3 none, the default).</summary>
		public int bp() {
			return sslStartMode;
		}

		/// <summary>Sets the SSL start mode of accepted connections.</summary>
		public void bc(int mode) {
			sslStartMode = mode;
		}

		/// <summary>The most connections waiting to be accepted (ConnectionBacklog).</summary>
		public int n() {
			return backlog;
		}

		/// <summary>Sets the most connections waiting to be accepted (used by the next g).</summary>
		public void S(int value) {
			backlog = value;
		}

		/// <summary>Whether accepted connections use TLS: any SSL start mode but none (3).</summary>
		public bool Fs() {
			return sslStartMode != 3;
		}

		/// <summary>Turns TLS on (the automatic start mode, unless another is set) or off (start mode none).</summary>
		public void DD(bool value) {
			if (!value) sslStartMode = 3;
			else if (sslStartMode == 3) sslStartMode = 0;
		}

		/// <summary>Whether the TLS handshake asks the client for a certificate.</summary>
		public bool Ac() {
			return authenticateClients;
		}

		public void bW(bool value) {
			authenticateClients = value;
		}

		/// <summary>The server's certificate for TLS (with its private key).</summary>
		public No As() {
			return sslCert;
		}

		public void bA(No value) {
			sslCert = value;
		}

		/// <summary>Whether the server is listening.</summary>
		public bool i() {
			return listener != null;
		}

		/// <summary>The local host (address) to listen on ("" for every address).</summary>
		public string AQ() {
			return localHost;
		}

		/// <summary>Sets the local host to listen on (used by the next g).</summary>
		public void bK(string value) {
			localHost = value ?? "";
		}

		/// <summary>The local port: the one listened on while listening (the system's pick when 0 was set).</summary>
		public int AK() {
			TcpListener current = listener;
			return current != null ? ((IPEndPoint)current.LocalEndpoint).Port : localPort;
		}

		/// <summary>Sets the local port to listen on (0: any free port; used by the next g).</summary>
		public void bI(int value) {
			localPort = value;
		}

		/// <summary>Starts listening (StartListening); accepted connections are served from then on.</summary>
		public new async Task g() {
			if (listener != null) return;
			IPAddress address = IPAddress.Any;
			if (localHost.Length > 0 && !IPAddress.TryParse(localHost, out address)) {
				try {
					address = (await Dns.GetHostAddressesAsync(localHost).ConfigureAwait(false))[0];
				} catch (SocketException e) {
					throw new Jqo(e, e.ErrorCode, "Cannot resolve LocalHost " + localHost + ": " + e.Message);
				}
			}
			TcpListener started = new TcpListener(address, localPort);
			try {
				started.Start(backlog);
			} catch (SocketException e) {
				throw new Jqo(e, e.ErrorCode, "Cannot listen on port " + localPort + ": " + e.Message);
			}
			listener = started;
			Task accepting = Accept(started);
		}

		private async Task Accept(TcpListener from) {
			while (true) {
				Socket socket;
				try {
					socket = await from.AcceptSocketAsync().ConfigureAwait(false);
				} catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException) {
					return;
				}
				try {
					await Take(socket).ConfigureAwait(false);
				} catch (Exception e) {
					Jqo error = e as Jqo ?? new Jqo(e);
					cc("", error.n(), error.Message);
				}
			}
		}

		private async Task Take(Socket socket) {
			IPEndPoint remote = (IPEndPoint)socket.RemoteEndPoint;
			bool[] accept = { true };
			h(remote.Address.ToString(), remote.Port, accept);
			if (!accept[0]) {
				socket.Close();
				return;
			}
			if (keepAlive) socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
			string id;
			AsyncTcpConnection connection;
			lock (emz) {
				id = (++lastId).ToString();
				connection = cy(socket, id);
				connection.cv(defaultTimeout);
				emz[id] = connection;
			}
			// Automatic and implicit TLS start at once: the server side of the handshake.
			if (sslStartMode == 0 || sslStartMode == 1) {
				try {
					await connection.Serve(sslCert, authenticateClients).ConfigureAwait(false);
				} catch (Jqo) {
					lock (emz) emz.Remove(id);
					connection.Close();
					throw;
				}
			}
			await Z(id, 0, "").ConfigureAwait(false);
			await connection.A(0, "OK").ConfigureAwait(false);
			KK(id);
			Task reading = connection.Receive();
		}

		/// <summary>Stops listening (StopListening); connections already accepted stay.</summary>
		public async Task q() {
			TcpListener stopped = listener;
			listener = null;
			if (stopped != null) stopped.Stop();
			await Task.Yield();
		}

		/// <summary>Interrupts what the connection with this id is doing (its next step throws "Interrupted.").</summary>
		public Task q(string connectionId) {
			return Find(connectionId).cd();
		}

		/// <summary>Closes the connection with this id (Disconnect); its Disconnected event follows.</summary>
		public Task R(string connectionId) {
			Find(connectionId).Close();
			return Task.FromResult(0);
		}

		private AsyncTcpConnection Find(string connectionId) {
			AsyncTcpConnection connection = gk(connectionId);
			if (connection == null) throw new Jqo(126, "Invalid connection Id.");
			return connection;
		}

		/// <summary>Stops listening and closes every connection (Shutdown).</summary>
		public async Task S() {
			await q().ConfigureAwait(false);
			List<object> open;
			lock (emz) open = new List<object>(emz.Values);
			foreach (AsyncTcpConnection connection in open) connection.Close();
		}

		/// <summary>Processes pending events once (DoEvents): one step of the pump (cT).</summary>
		public Task m() {
			return cT(0);
		}

		/// <summary>Resets the server (Reset): shut down, and the settings back to their defaults.</summary>
		public virtual async Task U() {
			await S().ConfigureAwait(false);
			bf();
		}

		/// <summary>Makes the connection object for an accepted socket; engines override it to make their own.</summary>
		protected internal virtual AsyncTcpConnection cy(Socket socket, string connectionId) {
			return new Ku(this, socket, biz, connectionId);
		}

		/// <summary>A client asks to connect; accept[0] (true on entry) decides. The root has no listener: engines override it.</summary>
		protected internal virtual void h(string address, int port, bool[] accept) {
		}

		/// <summary>A connection was accepted (Connected). The root has no listener: engines override it.</summary>
		protected internal virtual Task Z(string connectionId, int statusCode, string description) {
			return Task.FromResult(0);
		}

		/// <summary>A connection closed (Disconnected). The root has no listener: engines override it.</summary>
		protected internal virtual Task cs(string connectionId, int statusCode, string description) {
			return Task.FromResult(0);
		}

		/// <summary>An error in serving a connection ("" before it has an id; Error). The root has no listener: engines override it.</summary>
		protected internal virtual void cc(string connectionId, int errorCode, string description) {
		}

		/// <summary>A connection is ready to send (ReadyToSend). The root has no listener: engines override it.</summary>
		public virtual void KK(string connectionId) {
		}

		/// <summary>A connection closed: dropped from the connections, then reported (cs).</summary>
		internal Task Closed(string connectionId, int statusCode, string description) {
			lock (emz) emz.Remove(connectionId);
			return cs(connectionId, statusCode, description);
		}
	}
}
