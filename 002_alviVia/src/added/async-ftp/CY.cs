using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// A connection that is either opened to a remote port (as AsyncTcpConnection) or waits for the remote end to
	/// open it (Qd(true): a listener on the local address, port AK; each connection accepted while
	/// KK() allows it is handed to QG, which by default takes it over). The connected event (A)
	/// runs apart from opening, so a data connection can wait in it for its transfer to be sent.
	/// cev is the state of its TLS (0 none yet, 2 started by the connection); DC starts TLS and
	/// raises the connected event again. Used for FTP data connections (hB).
	/// </summary>
	internal class CY : AsyncTcpConnection {
		/// <summary>The TLS state of the connection: 0 not started, 2 started by the connection (DC).</summary>
		protected internal int cev;
		private TcpListener listener;
		private int backlog = 5;
		private string logFile = "";
		private bool closeAfter;
		private bool dataFlag;
		private bool keepFlag;

		public CY(object context) : base(null, context) {
		}

		protected internal override bool OpensInBackground() {
			return true;
		}

		/// <summary>Whether an incoming connection is accepted now.</summary>
		protected internal virtual bool KK() {
			return true;
		}

		/// <summary>Takes over an accepted connection and opens it.</summary>
		protected internal virtual async Task<bool> QG(Socket socket) {
			Dv(socket);
			await d(true, false).ConfigureAwait(false);
			return true;
		}

		/// <summary>Starts (true) or stops (false) waiting for the remote end to connect.</summary>
		public virtual async Task Qd(bool listen) {
			await B(false).ConfigureAwait(false);
			if (!listen) return;
			IPAddress local = IPAddress.Any;
			if (AQ().Length > 0 && !IPAddress.TryParse(AQ(), out local)) local = Dns.GetHostAddresses(AQ())[0];
			TcpListener opened = new TcpListener(local, 0);
			try {
				opened.Start(backlog);
			} catch (SocketException e) {
				throw new Jqo(e, e.ErrorCode, "Cannot listen on " + local + ": " + e.Message);
			}
			listener = opened;
			cev = 0;
			Task accepting = Accept(opened);
		}

		private async Task Accept(TcpListener from) {
			while (listener == from) {
				Socket socket;
				try {
					socket = await from.AcceptSocketAsync().ConfigureAwait(false);
				} catch (Exception e) when (e is SocketException || e is ObjectDisposedException) {
					return;
				}
				try {
					if (!KK() || !await QG(socket).ConfigureAwait(false)) socket.Close();
				} catch (Exception e) {
					N(e);
				}
			}
		}

		/// <summary>Stops listening (false); true leaves it as it is.</summary>
		public Task B(bool keepListening) {
			TcpListener current = listener;
			if (!keepListening && current != null) {
				listener = null;
				current.Stop();
			}
			return Task.FromResult(0);
		}

		/// <summary>The local port: the one waited on while listening.</summary>
		public new int AK() {
			TcpListener current = listener;
			return current == null ? base.AK() : ((IPEndPoint)current.LocalEndpoint).Port;
		}

		/// <summary>Whether the connection is idle: neither open nor waiting to be opened.</summary>
		public bool tA() {
			return !Ay() && listener == null;
		}

		/// <summary>Starts a connection: an error an earlier one recorded no longer counts.</summary>
		internal void bO() {
			DR();
			cev = 0;
		}

		/// <summary>Starts TLS on the connection and raises the connected event again.</summary>
		public async Task DC(int code) {
			await Fc().ConfigureAwait(false);
			await A(code, "").ConfigureAwait(false);
		}

		/// <summary>Sets the owner that hears the connection's TLS events.</summary>
		public void Dy(object owner) {
			G(owner);
		}

		/// <summary>The file the connection's traffic is logged to.</summary>
		public void t(string fileName) {
			logFile = fileName ?? "";
		}

		public void DJ(bool value) {
			closeAfter = value;
		}

		public void H(bool value) {
			dataFlag = value;
		}

		public void DQ(bool value) {
			keepFlag = value;
		}

	}
}
