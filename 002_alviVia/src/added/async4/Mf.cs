using System;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// Base of the async engines that talk over one TCP connection: whether it is up (Ay), which
	/// side opened it (t), sending bytes, a stream or a file (Ja, Jw, JJ, bQ), and the connection's
	/// events, which derived engines override: data in (N) and disconnected (W). A connection
	/// accepted by a server engine (Sr) starts reading when the server has registered it.
	/// </summary>
	internal class Mf : Md {
		private Socket socket;
		private NetworkStream stream;
		private volatile bool connected;
		private volatile bool closing;

		/// <summary>A connection over socket (one a server accepted); owner is the engine it belongs to.</summary>
		public Mf(object owner, Socket socket, object context) : base(context) {
			this.socket = socket;
			if (socket != null && socket.Connected) {
				stream = new NetworkStream(socket, true);
				connected = true;
			}
		}

		/// <summary>Whether the connection is up.</summary>
		public bool Ay() {
			return connected;
		}

		/// <summary>Sends data on the connection.</summary>
		public Task Ja(byte[] data) {
			return bQ(data);
		}

		/// <summary>Writes bytes to the connection; engines that wrap the connection (a channel) override it.</summary>
		public virtual async Task bQ(byte[] data) {
			NetworkStream output = stream;
			if (!connected || output == null) throw new Jqo(1117, "Action impossible while not connected.");
			try {
				int seconds = k();
				if (seconds > 0) socket.SendTimeout = seconds * w;
				await output.WriteAsync(data, 0, data.Length).ConfigureAwait(false);
				await output.FlushAsync().ConfigureAwait(false);
			} catch (IOException e) {
				throw new Jqo(e, 1120, "Connection dropped by remote host.");
			} catch (ObjectDisposedException e) {
				throw new Jqo(e, 1120, "Connection dropped by remote host.");
			}
		}

		/// <summary>Sends what is left of a stream on the connection.</summary>
		public async Task Jw(JaJ input) {
			byte[] buffer = new byte[16384];
			int count;
			while ((count = await input.k(buffer, 0, buffer.Length).ConfigureAwait(false)) > 0) {
				await Ja(JqY.S(buffer, 0, count)).ConfigureAwait(false);
				await cT(0).ConfigureAwait(false);
			}
		}

		/// <summary>Sends the content of a file on the connection.</summary>
		public async Task JJ(string fileName) {
			FileStream file;
			try {
				file = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException) {
				throw new Jqo(e, 304, "Cannot open file " + fileName + ": " + e.Message);
			}
			using (file) {
				await Jw(new JaJ(file)).ConfigureAwait(false);
			}
		}

		/// <summary>Data came in on the connection; eol tells whether it ends a line. The root has no listener: engines override it.</summary>
		public virtual Task N(byte[] data, bool eol) {
			return Task.FromResult(0);
		}

		/// <summary>The connection is closed (code 0: closed in order). The root releases the socket; engines override it to report.</summary>
		public virtual Task W(int code, string description) {
			connected = false;
			Socket closed = socket;
			if (closed != null) closed.Close();
			return Task.FromResult(0);
		}

		/// <summary>Closes the connection; the reading loop then reports the disconnection.</summary>
		internal void Close() {
			closing = true;
			try {
				if (connected) socket.Shutdown(SocketShutdown.Both);
			} catch (SocketException) {
			} catch (ObjectDisposedException) {
			}
			if (socket != null) socket.Close();
		}

		/// <summary>
		/// Reads the connection until it ends, handing each block to N; an error N raises is kept
		/// for the next pump step (JY.N). Ends with W: code 0 when the connection was closed in
		/// order, else the socket's error code and text.
		/// </summary>
		internal async Task Receive() {
			byte[] buffer = new byte[16384];
			int code = 0;
			string description = "";
			try {
				while (true) {
					int count = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
					if (count <= 0) break;
					try {
						await N(JqY.S(buffer, 0, count), false).ConfigureAwait(false);
					} catch (Exception e) {
						N(e as Jqo ?? new Jqo(e));
					}
				}
			} catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) {
				SocketException socketError = (e as SocketException) ?? (e.InnerException as SocketException);
				if (!closing && socketError != null) {
					code = socketError.ErrorCode;
					description = socketError.Message;
				}
			}
			await W(code, description).ConfigureAwait(false);
		}
	}
}
