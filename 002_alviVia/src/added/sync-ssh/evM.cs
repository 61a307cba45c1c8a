namespace alviVia {
	/// <summary>
	/// One channel of a sync SSH connection (SyncSshTransport; twin of the async JCt): its type and name (n),
	/// the local and remote channel numbers, the windows and largest packets of both ends, and
	/// whether an EOF and a close were sent and the other end's close arrived (dC). Data goes out
	/// through the connection (tv, j) as the other end's window allows; Yd closes from this end and
	/// Yj also waits for the other end's close. The session channels (SshSessionChannel) reach their
	/// session (SyncSshSession) as e.
	/// </summary>
	internal class evM {
		/// <summary>The session the channel is bound to (session channels).</summary>
		protected internal SyncSshSession e;

		private SyncSshTransport connection;
		private readonly string type;
		private readonly string name;
		private bool closed;
		private bool eofSent;
		internal bool CloseSent;
		internal int LocalId = -1;
		internal int RemoteId = -1;
		internal long RemoteWindow;
		internal int RemotePacket;
		internal int LocalWindow;
		internal const int MaxWindow = 1048576, MaxPacket = 32768;

		public evM(SyncSshTransport connection, string channelType, string channelName) {
			this.connection = connection;
			type = channelType ?? "session";
			name = channelName ?? "";
		}

		/// <summary>Binds the channel to a connection (null: unbound).</summary>
		public void tH(SyncSshTransport value) {
			connection = value;
		}

		/// <summary>The connection the channel belongs to.</summary>
		public SyncSshTransport YY() {
			return connection;
		}

		/// <summary>The channel's name.</summary>
		public string n() {
			return name;
		}

		/// <summary>The channel type ("session" ...).</summary>
		internal string ChannelType() {
			return type;
		}

		/// <summary>Sets whether the channel is closed (false: open again).</summary>
		public void tw(bool value) {
			closed = value;
			if (!value) CloseSent = false;
		}

		/// <summary>Whether the channel is closed (the other end's close arrived).</summary>
		public bool dC() {
			return closed;
		}

		/// <summary>Sets whether an EOF was sent.</summary>
		public void tG(bool value) {
			eofSent = value;
		}

		/// <summary>Whether an EOF was sent.</summary>
		internal bool EofSent() {
			return eofSent;
		}

		/// <summary>Sends data on the channel.</summary>
		public void tv(byte[] data) {
			j(data, 0, data.Length);
		}

		/// <summary>Sends count bytes of data from offset on the channel.</summary>
		public void j(byte[] data, int offset, int count) {
			if (connection == null) throw new ewr(1117, "Action impossible while not connected.");
			connection.SendData(this, data, offset, count);
		}

		/// <summary>Closes the channel from this end (an EOF first), once.</summary>
		public void Yd() {
			if (connection != null) connection.CloseChannel(this);
		}

		/// <summary>Closes the channel and waits for the other end's close.</summary>
		public void Yj() {
			Yd();
			while (connection != null && !closed && connection.vJ()) connection.vb();
		}
	}
}
