using System;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// Base of the async engines that talk over one TCP connection (twin of the sync family's exd):
	/// the side that opened it (t), the remote host and port (AI / by, tV / Dz), connecting and
	/// closing (d), TLS through SslStream (SSL start mode bp / bc: 0 automatic, decided by the
	/// protocol, 1 implicit, 2 explicit, started by the protocol with Fc, 3 none, the default; Fs / DD; any server certificate accepted: tt / Dr),
	/// sending bytes, a stream or a file (Ja, P, Jw, JJ, bQ), and how incoming data is handed to
	/// the engine: split at the EOL sequence (JD) in line mode (QK), lines longer than bl and
	/// blocks larger than JH delivered in parts, paused and resumed with JQ. The connection's
	/// events are virtual methods that derived engines override: data in (N), connected (A),
	/// disconnected (W), connection status (W with four arguments), log lines (K) and TLS status
	/// (FireSSLStatus, which with the server certificate check reaches an owner that is an ae; on an accepted connection
	/// the server session hears them with the client certificate check and the TLS request). A connection accepted by a server engine (Sr) starts reading when the
	/// server has registered it.
	/// </summary>
	internal partial class AsyncTcpConnection : Md {
		private object owner;
		private Socket socket;
		private Stream stream;
		private SslStream tls;
		private volatile bool connected;
		private volatile bool closing;
		private bool outgoing;
		private string remoteHost = "";
		private int remotePort;
		private string localHost = "";
		private int sslStartMode = 3;
		private int sslProvider;
		private bool acceptAnyServerCert;
		private byte[] eol = JY.bil;
		private bool lineMode;
		private int maxLineLength = 2048;
		private int blockSize = 65536;
		private int bufferSize;
		private bool keepAlive;
		private int localPort;
		private bool acceptData = true;
		private TaskCompletionSource<bool> resumed;
		private volatile bool reading;
		private volatile bool upgrading;
		private TaskCompletionSource<byte[]> handover;
		private readonly MemoryStream pending = new MemoryStream();
		private readonly SemaphoreSlim delivering = new SemaphoreSlim(1, 1);

		/// <summary>A connection over socket (one a server accepted); owner is the engine it belongs to.</summary>
		public AsyncTcpConnection(object owner, Socket socket, object context) : base(context) {
			this.owner = owner;
			this.socket = socket;
			if (socket != null && socket.Connected) {
				stream = new NetworkStream(socket, true);
				connected = true;
			}
		}

		/// <summary>A client connection of the engine owner, not yet connected (d opens it).</summary>
		public AsyncTcpConnection(object owner, object context) : this(owner, null, context) {
		}

		/// <summary>Sets the owner (the component) the engine reports to; engines keep it under their own type.</summary>
		public virtual void G(object owner) {
			this.owner = owner;
		}

		/// <summary>Whether the connection is up.</summary>
		public bool Ay() {
			return connected;
		}

		/// <summary>Whether this side opened the connection (a client), rather than accepting it.</summary>
		public bool t() {
			return outgoing;
		}

		/// <summary>The remote host: the one connected to, else the one set.</summary>
		public virtual string AI() {
			return remoteHost;
		}

		/// <summary>Sets the remote host to connect to.</summary>
		public virtual void by(string value) {
			remoteHost = value ?? "";
		}

		/// <summary>The remote port.</summary>
		public int tV() {
			return remotePort;
		}

		/// <summary>Sets the remote port to connect to; not while connected.</summary>
		public void Dz(int value) {
			if (value < 0 || value > 65535) throw new Jqo(102, "Invalid port number: " + value + ".");
			if (connected) throw new Jqo(113, "Cannot change RemotePort while connected.");
			remotePort = value;
		}

		/// <summary>The local address of the connection, else the one set to connect from ("" for any).</summary>
		public string AQ() {
			Socket current = socket;
			if (connected && current != null && current.LocalEndPoint is IPEndPoint) return ((IPEndPoint)current.LocalEndPoint).Address.ToString();
			return localHost;
		}

		/// <summary>Sets the local address to connect from ("" for any); not while connected.</summary>
		public void bK(string value) {
			if (connected) throw new Jqo(113, "Cannot change LocalHost while connected.");
			localHost = value ?? "";
		}

		/// <summary>The local port to connect from (0: any).</summary>
		public int AK() {
			Socket current = socket;
			if (connected && current != null && current.LocalEndPoint is IPEndPoint) return ((IPEndPoint)current.LocalEndPoint).Port;
			return localPort;
		}

		/// <summary>Sets the local port to connect from (0: any); not while connected.</summary>
		public void bI(int value) {
			if (value < 0 || value > 65535) throw new Jqo(102, "Invalid port number: " + value + ".");
			if (connected) throw new Jqo(113, "Cannot change LocalPort while connected.");
			localPort = value;
		}

		/// <summary>Whether the connection sends TCP keep-alive probes.</summary>
		public bool Al() {
			return keepAlive;
		}

		/// <summary>Whether TLS is used: any SSL start mode but none (3).</summary>
		public bool Fs() {
			return sslStartMode != 3;
		}

		/// <summary>Turns TLS on (the automatic start mode, unless another is set) or off (start mode none).</summary>
		public void DD(bool value) {
			if (!value) sslStartMode = 3;
			else if (sslStartMode == 3) sslStartMode = 0;
		}

		/// <summary>The TLS provider (0 automatic, 1 platform, 2 internal): TLS runs on the platform's SslStream, or with 2 on the engine's own session (AsyncTlsSession).</summary>
		public int Fz() {
			return sslProvider;
		}

		/// <summary>Sets the TLS provider.</summary>
		public void Da(int provider) {
			sslProvider = provider;
		}

		/// <summary>The SSL start mode (see the class notes).</summary>
		public virtual int bp() {
			return sslStartMode;
		}

		/// <summary>Sets the SSL start mode.</summary>
		public virtual void bc(int mode) {
			sslStartMode = mode;
		}

		/// <summary>Whether any server certificate is accepted.</summary>
		public bool tt() {
			return acceptAnyServerCert;
		}

		/// <summary>Sets whether any server certificate is accepted.</summary>
		public void Dr(bool value) {
			acceptAnyServerCert = value;
		}

		/// <summary>Sets the EOL sequence that ends a line of incoming data (none: data is handed on as it comes).</summary>
		public void JD(byte[] value) {
			eol = value ?? JY.bil;
		}

		/// <summary>Sets line mode: incoming data is split at the EOL sequence (true) or handed on as it comes (false).</summary>
		public void QK(bool value) {
			lineMode = value;
		}

		/// <summary>Sets the longest line kept while waiting for its EOL; a longer one is handed on in parts.</summary>
		public virtual void bl(int value) {
			if (value <= 0) throw new Jqo(102, "Invalid MaxLineLength: " + value + ".");
			maxLineLength = value;
		}

		/// <summary>Sets the largest block of data handed on at once.</summary>
		public void JH(int value) {
			blockSize = value > 0 ? value : 65536;
		}

		/// <summary>Sets the socket's send and receive buffer sizes (0: the system's).</summary>
		public virtual void bN(int value) {
			bufferSize = value;
			Socket current = socket;
			if (current != null && value > 0) {
				current.SendBufferSize = value;
				current.ReceiveBufferSize = value;
			}
		}

		/// <summary>Pauses (false) or resumes (true) handing incoming data to N; data kept meanwhile is handed on when resumed.</summary>
		public async Task JQ(bool value) {
			acceptData = value;
			if (!value) return;
			TaskCompletionSource<bool> waiting = Interlocked.Exchange(ref resumed, null);
			if (waiting != null) waiting.TrySetResult(true);
			await Deliver(false).ConfigureAwait(false);
		}

		/// <summary>Forgets an error an earlier exchange recorded, so that it does not end the next one.</summary>
		public void DR() {
			biu = null;
		}

		/// <summary>Reports an error that does not stop the operation (Error event).</summary>
		public void d(Jqo error) {
			FireError(error.n(), error.Message);
		}

		/// <summary>Opens (true) or closes (false) the connection; abort closes it at once, dropping what is not sent.</summary>
		public async Task d(bool connect, bool abort) {
			if (connect) {
				await Connect().ConfigureAwait(false);
			} else if (connected || socket != null) {
				Close(abort);
			}
		}

		private async Task Connect() {
			if (connected) {
				if (adopted) await OpenAdopted().ConfigureAwait(false);
				return;
			}
			if (remoteHost.Length == 0) throw new Jqo(101, "No remote host specified.");
			W("RemoteHostResolving", 0, "Resolving " + remoteHost + ".", "");
			IPAddress address;
			if (!IPAddress.TryParse(remoteHost, out address)) {
				try {
					address = Pick(await Dns.GetHostAddressesAsync(remoteHost).ConfigureAwait(false));
				} catch (SocketException e) {
					throw new Jqo(e, e.ErrorCode, "Cannot resolve " + remoteHost + ": " + e.Message);
				}
			}
			Socket opened = new Socket(address.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
			if (bufferSize > 0) opened.SendBufferSize = opened.ReceiveBufferSize = bufferSize;
			if (keepAlive) opened.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
			try {
				if (localHost.Length > 0 || localPort > 0) {
					IPAddress local = address.AddressFamily == AddressFamily.InterNetworkV6 ? IPAddress.IPv6Any : IPAddress.Any;
					if (localHost.Length > 0 && !IPAddress.TryParse(localHost, out local)) local = Dns.GetHostAddresses(localHost)[0];
					opened.Bind(new IPEndPoint(local, localPort));
				}
				Task connecting = Task.Factory.FromAsync(opened.BeginConnect, opened.EndConnect, (EndPoint)new IPEndPoint(address, remotePort), null);
				int seconds = k();
				if (seconds > 0 && await Task.WhenAny(connecting, Task.Delay(seconds * w)).ConfigureAwait(false) != connecting) {
					opened.Close();
					throw new Jqo(201, "Timeout while connecting to " + remoteHost + ":" + remotePort + ".");
				}
				await connecting.ConfigureAwait(false);
			} catch (SocketException e) {
				opened.Close();
				throw new Jqo(e, e.ErrorCode, "Cannot connect to " + remoteHost + ":" + remotePort + ": " + e.Message);
			}
			socket = opened;
			stream = new NetworkStream(opened, true);
			outgoing = true;
			closing = false;
			connected = true;
			lock (pending) pending.SetLength(0);
			try {
				if (sslStartMode == 1) await Fc().ConfigureAwait(false);
			} catch (Exception) {
				Close(true);
				connected = false;
				stream = null;
				socket = null;
				throw;
			}
			K(1, "Connected to " + remoteHost + ":" + remotePort + ".", "Info");
			W("Connected", 0, "OK", "");
			if (OpensInBackground()) {
				Task background = OpenedInBackground();
				return;
			}
			await A(0, "OK").ConfigureAwait(false);
			Task reading = Receive();
		}

		/// <summary>
		/// Starts TLS on the open connection (implicit at connect, or after the protocol's own
		/// request): the server's certificate is checked against the system's chain unless any
		/// is accepted (Dr). Nothing happens when TLS is already on.
		/// </summary>
		public async Task Fc() {
			if (tls != null || ownTls != null) return;
			if (!connected) throw new Jqo(1117, "Action impossible while not connected.");
			Stream plain = stream;
			bool handOver = reading;
			if (handOver) {
				// The reading loop waits on the plain connection: the next bytes it gets are the
				// server's first handshake bytes, which it hands to the handshake and then stops.
				handover = new TaskCompletionSource<byte[]>();
				upgrading = true;
				plain = new Handover(stream, handover.Task);
			}
			if (sslProvider == 2) {
				await OwnTls(plain).ConfigureAwait(false);
				if (handOver) {
					Task restarted = Receive();
				}
				return;
			}
			SslStream secured = new SslStream(plain, true, CheckServer);
			try {
				await secured.AuthenticateAsClientAsync(tlsHost.Length > 0 ? tlsHost : remoteHost, ClientCertificates(), SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false).ConfigureAwait(false);
			} catch (Exception e) when (e is AuthenticationException || e is IOException) {
				throw new Jqo(e, 270, "TLS handshake failed: " + e.Message);
			} finally {
				upgrading = false;
			}
			tls = secured;
			stream = secured;
			W("SSLHandshakeComplete", 0, "OK", "");
			FireSSLStatus("TLS established: " + secured.SslProtocol + ", " + secured.CipherAlgorithm + " " + secured.CipherStrength + " bits.");
			if (handOver) {
				Task restarted = Receive();
			}
		}

		/// <summary>
		/// The server side of the TLS handshake on an accepted connection, with the server's
		/// certificate or the one the SSLConnectionRequest answer names; a client certificate is
		/// accepted unless the SSLClientAuthentication answer refuses it.
		/// </summary>
		internal async Task Serve(No own, bool askClient) {
			own = FireSSLConnectionRequest(own);
			if (own == null) throw new Jqo(270, "No server certificate (SSLCert) for TLS.");
			SslStream secured = new SslStream(stream, true, CheckClient);
			try {
				await secured.AuthenticateAsServerAsync(own.X509(), askClient, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false).ConfigureAwait(false);
			} catch (Exception e) when (e is AuthenticationException || e is IOException) {
				throw new Jqo(e, 270, "TLS handshake failed: " + e.Message);
			}
			tls = secured;
			stream = secured;
			FireSSLStatus("TLS established: " + secured.SslProtocol + ", " + secured.CipherAlgorithm + " " + secured.CipherStrength + " bits.");
		}

		/// <summary>
		/// The plain connection under a TLS handshake started while the reading loop waits on it:
		/// reads first return the bytes that loop hands over, then go to the connection; writes go
		/// straight to it.
		/// </summary>
		private sealed class Handover : Stream {
			private readonly Stream inner;
			private readonly Task<byte[]> first;
			private byte[] kept;
			private int offset;
			private bool taken;

			public Handover(Stream inner, Task<byte[]> first) {
				this.inner = inner;
				this.first = first;
			}

			public override async Task<int> ReadAsync(byte[] buffer, int index, int count, CancellationToken token) {
				if (!taken) {
					kept = await first.ConfigureAwait(false);
					taken = true;
				}
				if (kept != null && offset < kept.Length) {
					int n = Math.Min(count, kept.Length - offset);
					Buffer.BlockCopy(kept, offset, buffer, index, n);
					offset += n;
					return n;
				}
				return await inner.ReadAsync(buffer, index, count, token).ConfigureAwait(false);
			}

			public override int Read(byte[] buffer, int index, int count) {
				return ReadAsync(buffer, index, count, CancellationToken.None).GetAwaiter().GetResult();
			}

			public override Task WriteAsync(byte[] buffer, int index, int count, CancellationToken token) {
				return inner.WriteAsync(buffer, index, count, token);
			}

			public override void Write(byte[] buffer, int index, int count) {
				inner.Write(buffer, index, count);
			}

			public override Task FlushAsync(CancellationToken token) {
				return inner.FlushAsync(token);
			}

			public override void Flush() {
				inner.Flush();
			}

			public override bool CanRead { get { return true; } }
			public override bool CanWrite { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }

			protected override void Dispose(bool disposing) {
				if (disposing) inner.Dispose();
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// The server's certificate is accepted when its chain checks out or any is accepted; an
		/// owner that hears TLS events (ae) sees it and may change the decision (SSLServerAuthentication).
		/// </summary>
		private bool CheckServer(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) {
			if (certificate != null) serverCert = new No(certificate.GetRawCertData());
			bool[] accept = { acceptAnyServerCert || errors == SslPolicyErrors.None || Accepted(certificate) };
			if (certificate != null) FireSSLServerAuthentication(certificate.GetRawCertData(), certificate.Subject, certificate.Issuer, errors == SslPolicyErrors.None ? "OK" : errors.ToString(), accept);
			return accept[0];
		}

		private bool CheckClient(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors) {
			bool[] accept = { true };
			if (certificate != null) FireSSLClientAuthentication(certificate.GetRawCertData(), certificate.Subject, certificate.Issuer, errors == SslPolicyErrors.None ? "OK" : errors.ToString(), accept);
			return accept[0];
		}

		/// <summary>A client asks for TLS on an accepted connection (SSLConnectionRequest); returns the certificate to serve it with. The root has no listener: server sessions override it.</summary>
		protected internal virtual No FireSSLConnectionRequest(No own) {
			return own;
		}

		/// <summary>The client's certificate (SSLClientAuthentication), with the decision to accept it, which a listener may change. The root has no listener: server sessions override it.</summary>
		public virtual void FireSSLClientAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
		}

		/// <summary>The server's certificate (SSLServerAuthentication): handed to an owner that hears TLS events (ae), which may change accept[0].</summary>
		public virtual void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			ae listener = owner as ae;
			if (listener != null) listener.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
		}

		/// <summary>Sends data on the connection.</summary>
		public Task Ja(byte[] data) {
			return bQ(data);
		}

		/// <summary>Sends count bytes of buffer from offset; kind tells what they carry (1 protocol data, 2 message data) for the log.</summary>
		public async Task P(byte[] buffer, int offset, int count, int kind) {
			if (cG() >= 3) K(3, "Sending " + count + " bytes" + (kind == 2 ? " of message data." : "."), "Debug");
			await bQ(JqY.S(buffer, offset, count)).ConfigureAwait(false);
		}

		/// <summary>Writes bytes to the connection; engines that wrap the connection (a channel) override it.</summary>
		public virtual async Task bQ(byte[] data) {
			Stream output = stream;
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

		/// <summary>The connection opened (Connected). The root has no listener: engines override it.</summary>
		public virtual Task A(int code, string description) {
			return Task.FromResult(0);
		}

		/// <summary>A step of the connection, such as "Connected" (ConnectionStatus). The root has no listener: engines override it.</summary>
		public virtual void W(string connectionEvent, int code, string description, string extra) {
		}

		/// <summary>A log line (Log). The root has no listener: engines override it.</summary>
		public virtual void K(int level, string message, string logType) {
		}

		/// <summary>A TLS status message (SSLStatus): handed to an owner that hears TLS events (ae).</summary>
		public virtual void FireSSLStatus(string message) {
			ae listener = owner as ae;
			if (listener != null) listener.FireSSLStatus(message);
		}

		/// <summary>The connection is closed (Disconnected; code 0: closed in order). The root reports the status; engines override it.</summary>
		public virtual Task W(int code, string description) {
			W("Disconnected", code, description, "");
			return Task.FromResult(0);
		}

		/// <summary>Closes the connection, restores the connection settings and then the engine's defaults (bf) (Reset).</summary>
		public virtual Task U() {
			Close(true);
			remoteHost = "";
			remotePort = 0;
			localHost = "";
			localPort = 0;
			sslStartMode = 3;
			sslProvider = 0;
			acceptAnyServerCert = false;
			keepAlive = false;
			lock (pending) pending.SetLength(0);
			bf();
			return Task.FromResult(0);
		}

		/// <summary>Gives the engine's settings their defaults: here how incoming data is handed on; engines override it with their own.</summary>
		public virtual void bf() {
			eol = JY.bil;
			lineMode = false;
			maxLineLength = 2048;
			blockSize = 65536;
			acceptData = true;
		}

		/// <summary>Whether the connection is ready to send (ReadyToSend): while it is up; engines with a session override it.</summary>
		public virtual bool Ae() {
			return connected;
		}

		/// <summary>Sets whether the connection sends TCP keep-alive probes.</summary>
		public void JO(bool value) {
			keepAlive = value;
			Socket current = socket;
			if (current != null && connected) current.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, value);
		}

		/// <summary>Closes the connection, which is reported closed from then on; the reading loop then reports the disconnection.</summary>
		internal void Close() {
			Close(false);
		}

		private void Close(bool abort) {
			closing = true;
			Socket current = socket;
			try {
				if (connected && current != null) {
					if (abort) current.LingerState = new LingerOption(true, 0);
					else current.Shutdown(SocketShutdown.Both);
				}
			} catch (SocketException) {
			} catch (ObjectDisposedException) {
			}
			if (current != null) current.Close();
			connected = false;
			TaskCompletionSource<bool> waiting = Interlocked.Exchange(ref resumed, null);
			if (waiting != null) waiting.TrySetResult(false);
		}

		/// <summary>
		/// Reads the connection until it ends, handing the data to N as JD, QK, bl and JH say (see
		/// Deliver); an error N raises is kept for the next pump step (JY.N). Ends with W: code 0
		/// when the connection was closed in order, else the socket's error code and text.
		/// </summary>
		internal async Task Receive() {
			byte[] buffer = new byte[16384];
			int code = 0;
			string description = "";
			reading = true;
			try {
				while (true) {
					while (!acceptData && connected) {
						TaskCompletionSource<bool> waiting = new TaskCompletionSource<bool>();
						resumed = waiting;
						if (acceptData) break;
						if (!await waiting.Task.ConfigureAwait(false)) break;
					}
					int count = await stream.ReadAsync(buffer, 0, buffer.Length).ConfigureAwait(false);
					if (upgrading) {
						// A TLS handshake started meanwhile (Fc): these bytes are its; it reads on.
						reading = false;
						handover.TrySetResult(JqY.S(buffer, 0, Math.Max(count, 0)));
						return;
					}
					if (count <= 0) break;
					lock (pending) pending.Write(buffer, 0, count);
					await Deliver(false).ConfigureAwait(false);
				}
			} catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException) {
				SocketException socketError = (e as SocketException) ?? (e.InnerException as SocketException);
				if (!closing && socketError != null) {
					code = socketError.ErrorCode;
					description = socketError.Message;
				}
			}
			reading = false;
			if (upgrading) {
				handover.TrySetResult(JY.bil);
				return;
			}
			await Deliver(true).ConfigureAwait(false);
			connected = false;
			tls = null;
			ownTls = null;
			Socket closed = socket;
			if (closed != null) closed.Close();
			await W(code, description).ConfigureAwait(false);
		}

		/// <summary>
		/// Hands kept data to N while data is accepted: in line mode with an EOL, each line without
		/// its EOL (eol true), or the first bl bytes of a longer one (eol false); else blocks of at
		/// most JH bytes. At the end of the connection (last) a partial line is handed on too.
		/// </summary>
		private async Task Deliver(bool last) {
			await delivering.WaitAsync().ConfigureAwait(false);
			try {
				while (acceptData) {
					byte[] piece;
					bool ended = false;
					lock (pending) {
						byte[] kept = pending.ToArray();
						if (kept.Length == 0) return;
						int take;
						if (lineMode && eol.Length > 0) {
							int at = IndexOf(kept, eol);
							if (at >= 0 && at <= maxLineLength) {
								ended = true;
								take = at;
							} else if (kept.Length >= maxLineLength || last) {
								take = Math.Min(kept.Length, maxLineLength);
							} else {
								return;
							}
						} else {
							take = Math.Min(kept.Length, blockSize);
						}
						piece = JqY.S(kept, 0, take);
						int used = ended ? take + eol.Length : take;
						pending.SetLength(0);
						pending.Write(kept, used, kept.Length - used);
					}
					try {
						await N(piece, ended).ConfigureAwait(false);
					} catch (Exception e) {
						N(e as Jqo ?? new Jqo(e));
					}
				}
			} finally {
				delivering.Release();
			}
		}

		private static int IndexOf(byte[] data, byte[] value) {
			for (int start = 0; start + value.Length <= data.Length; start++) {
				int matched = 0;
				while (matched < value.Length && data[start + matched] == value[matched]) matched++;
				if (matched == value.Length) return start;
			}
			return -1;
		}
	}
}
