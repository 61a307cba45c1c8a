using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// What the FTP engine (AsyncFtpSession) and its data connection (hB) use of a connection: the local address
	/// as set (cco), the firewall (ccx), the remote IP address (tw), the host name TLS checks (DX), the
	/// TLS options a data connection takes over from its control connection (kept as set), and a
	/// socket a listener accepted (Dv), opened like a connected one.
	/// </summary>
	internal partial class AsyncTcpConnection {
		private bool adopted;
		private string tlsHost = "";
		private object session;
		private readonly int[] tlsOptions = new int[11];

		/// <summary>The firewall settings (tE).</summary>
		protected internal hP ccx {
			get { return firewall; }
		}

		/// <summary>The local address as set ("" for any).</summary>
		protected internal string cco {
			get { return localHost; }
		}

		/// <summary>The IP address of the remote end ("" while not connected).</summary>
		public string tw() {
			Socket current = socket;
			IPEndPoint remote = connected && current != null ? current.RemoteEndPoint as IPEndPoint : null;
			return remote == null ? "" : remote.Address.ToString();
		}

		/// <summary>The host name the server certificate is checked against ("": the remote host).</summary>
		public void DX(string host) { tlsHost = host ?? ""; }
		/// <summary>The TLS session of the connection, for a data connection to take over.</summary>
		public new object V() { return tls ?? session; }
		public void X(object value) { session = value; }
		public virtual void cU(int value) { }

		public int tU() { return tlsOptions[0]; }
		public void DH(int value) { tlsOptions[0] = value; }
		public int tH() { return tlsOptions[1]; }
		public void DU(int value) { tlsOptions[1] = value; }
		public int tb() { return tlsOptions[2]; }
		public void DI(int value) { tlsOptions[2] = value; }
		public new int D() { return tlsOptions[3]; }
		public void z(int value) { tlsOptions[3] = value; }
		public int z() { return tlsOptions[4]; }
		public void Ql(int value) { tlsOptions[4] = value; }
		public int FU() { return tlsOptions[5]; }
		public void QC(int value) { tlsOptions[5] = value; }
		public int FF() { return tlsOptions[6]; }
		public void Qa(int value) { tlsOptions[6] = value; }
		public int L() { return tlsOptions[7]; }
		public void C(int value) { tlsOptions[7] = value; }
		public int FL() { return tlsOptions[8]; }
		public void QT(int value) { tlsOptions[8] = value; }
		public int Fg() { return tlsOptions[9]; }
		public void Qb(int value) { tlsOptions[9] = value; }
		public void Qy(int value) { tlsOptions[10] = value; }

		/// <summary>Takes over a socket a listener accepted; d(true, ...) then opens it as a connected one.</summary>
		internal void Dv(Socket accepted) {
			socket = accepted;
			stream = new NetworkStream(accepted, true);
			outgoing = false;
			closing = false;
			lock (pending) pending.SetLength(0);
			connected = true;
			adopted = true;
		}

		private async Task OpenAdopted() {
			adopted = false;
			if (sslStartMode == 1) await Fc().ConfigureAwait(false);
			W("Connected", 0, "OK", "");
			if (OpensInBackground()) {
				Task opened = OpenedInBackground();
				return;
			}
			await A(0, "OK").ConfigureAwait(false);
			Task reading = Receive();
		}

		/// <summary>Whether the connected event (A) runs apart from opening, which then returns at once (data connections).</summary>
		protected internal virtual bool OpensInBackground() {
			return false;
		}

		private async Task OpenedInBackground() {
			try {
				await A(0, "OK").ConfigureAwait(false);
			} catch (Exception e) {
				N(e as Jqo ?? new Jqo(e));
				Close(true);
			}
			if (closing) {
				// Closed by the connected event itself (a sent upload): nothing is left to read.
				connected = false;
				tls = null;
				await W(0, "").ConfigureAwait(false);
				return;
			}
			await Receive().ConfigureAwait(false);
		}
	}
}
