namespace alviVia {
	/// <summary>
	/// The sync SSH session the session channels (SshSessionChannel: the SCP channel SyncScpChannel, the
	/// exec and shell channels) run on (twin of the async JCK): it opens their channels (ff), asks
	/// for their services and terminals (n, L), hands them what arrives (their OnData,
	/// OnExtendedData, OnRequest and OnClose), gives out operation ids (rr) and takes their events:
	/// errors (Wp), transfers started, going on and ended (r, O, bb), downloads and uploads done
	/// (x, f), command output (WZ, Wh) and commands done (X), and log lines (rA, BF). The events are
	/// virtual methods an owner overrides; errors also go to FireError. F tells whether the
	/// operation was interrupted (OZ), Ub whether a caller's stream is closed after its transfer,
	/// af whether the server is OpenSSH-compatible.
	/// </summary>
	internal class SyncSshSession : SyncSshTransport {
		private int counter;
		private bool interrupted;

		public SyncSshSession(object owner, object context) : base(owner, context) {
		}

		/// <summary>A new operation id.</summary>
		public string rr() {
			counter++;
			return GetHashCode() + "." + counter;
		}

		/// <summary>Opens a channel (a new operation: an earlier interrupt no longer counts).</summary>
		public void ff(evM channel, object[] extra) {
			interrupted = false;
			OpenChannel(channel);
		}

		/// <summary>Asks for a service on a channel: "exec" with its command, "shell", "subsystem" with its name.</summary>
		public void n(evM channel, string requestType, string command) {
			ChannelRequest(channel, requestType, command);
		}

		/// <summary>Asks for a terminal on a channel (modes: the encoded terminal modes as text).</summary>
		public void L(evM channel, string terminalType, int width, int height, bool usePixels, string modes) {
			TerminalRequest(channel, terminalType, width, height, usePixels, modes);
		}

		/// <summary>Whether the operation was interrupted.</summary>
		public bool F() {
			return interrupted;
		}

		/// <summary>Interrupts the operation in progress.</summary>
		public override void OZ() {
			interrupted = true;
			base.OZ();
		}

		/// <summary>Whether a stream the caller gave for a transfer is closed when the transfer ends.</summary>
		public bool Ub() {
			return true;
		}

		/// <summary>Whether the server is taken as OpenSSH-compatible (keepalive requests are refused).</summary>
		public bool af() {
			return true;
		}

		protected internal override void OnChannelData(evM channel, ete data) {
			SshSessionChannel session = channel as SshSessionChannel;
			if (session != null) session.OnData(data);
		}

		protected internal override void OnChannelExtendedData(evM channel, ete data) {
			SshSessionChannel session = channel as SshSessionChannel;
			if (session != null) session.OnExtendedData(data);
		}

		protected internal override void OnChannelRequest(evM channel, string requestType, ete data, bool[] result) {
			SshSessionChannel session = channel as SshSessionChannel;
			if (session != null) session.OnRequest(requestType, data, result);
		}

		protected internal override void OnChannelClosed(evM channel) {
			SshSessionChannel session = channel as SshSessionChannel;
			if (session != null) session.OnClose();
		}

		// ----- events -----

		/// <summary>A status line of an operation.</summary>
		public virtual void rA(string message) {
			Ws(1, message, "Info");
		}

		/// <summary>A log line of an operation.</summary>
		public virtual void BF(string message) {
			Ws(1, message, "Info");
		}

		/// <summary>An error of an operation (which may go on).</summary>
		public virtual void Wp(string id, int code, string description) {
			FireError(code, description);
		}

		/// <summary>A transfer starts (direction 0 up, 1 down); modes[0] is the file's mode, which an owner may change.</summary>
		public virtual void r(string id, int direction, string localFile, string remoteFile, string remotePath, string[] modes) {
		}

		/// <summary>Data of a transfer went through.</summary>
		public virtual void O(string id, int direction, string localFile, string remoteFile, string remotePath, long bytesTransferred, int percentDone, byte[] data) {
		}

		/// <summary>A transfer ended.</summary>
		public virtual void bb(string id, int direction, string localFile, string remoteFile, string remotePath) {
		}

		/// <summary>An asynchronous download is done.</summary>
		public virtual void x(string id, int code, string description, string localFile, string remoteFile, string remotePath) {
		}

		/// <summary>An asynchronous upload is done.</summary>
		public virtual void f(string id, int code, string description, string localFile, string remoteFile, string remotePath) {
		}

		/// <summary>A command wrote to its standard output.</summary>
		public virtual void WZ(string id, evM channel, byte[] data) {
		}

		/// <summary>A command wrote to its standard error.</summary>
		public virtual void Wh(string id, evM channel, byte[] data) {
		}

		/// <summary>An asynchronous command is done.</summary>
		public virtual void X(string id, int code, string description, int exitStatus) {
		}
	}
}
