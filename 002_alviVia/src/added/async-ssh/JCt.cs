using System;
using System.IO;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// One channel of an async SSH session (AsyncSshTransport): its type and id (L, the local number t), the
	/// windows and packet sizes of both ends (t(id, window, packet) locally, w(id, window, packet)
	/// from the open confirmation), data that waits for window room (H, j), the idle timeout and
	/// its deadline (P/C, k/S), and how incoming data is handed on: to an attached stream (S, M), cut
	/// at an EOL or a length (D/w, a/Y, L, V), read by the channel itself (mlf, Nb), else to the
	/// session's DataIn event. The JCh family (channels of the JCK client) binds to the session
	/// through UK and reaches it as h.
	/// </summary>
	internal class JCt {
		/// <summary>The transform directions of AsyncSshTransport.B (1 to 5 outbound, 6 to 10 inbound).</summary>
		public const int mjp = 1, mjq = 2, mjr = 3, mjs = 4, mjt = 5, mju = 6, mjv = 7, mjw = 8, mjx = 9, mjy = 10;

		/// <summary>The JCK session the channel is bound to (JCh family).</summary>
		protected internal JCK h;
		/// <summary>Whether the channel reads its own data (Nb) rather than handing it to the session.</summary>
		protected internal bool mlf;

		private AsyncSshTransport session;
		private readonly string type;
		private readonly string name;
		private int localId;
		private int localWindow;
		private int maxWindow;
		private int maxPacket;
		private int remoteId = -1;
		private long remoteWindow;
		private int remotePacket;
		private int idleTimeout;
		private long deadline;
		private int maxDataLength;
		private string eol = "";
		private bool eolFound;
		private bool acceptData = true;
		private bool closeSent;
		private bool eofSent;
		private bool closed;
		private JaJ output;
		private readonly MemoryStream waiting = new MemoryStream();
		private readonly Jqz incoming = new Jqz();

		public JCt(AsyncSshTransport session, string channelType, string channelName) {
			this.session = session;
			type = channelType ?? "";
			name = channelName ?? "";
		}

		/// <summary>Binds the channel to a session (null: unbound).</summary>
		public void UK(AsyncSshTransport value) {
			session = value;
		}

		/// <summary>The channel id (the local channel number as text).</summary>
		public string L() {
			return name;
		}

		/// <summary>The channel type ("session", "direct-tcpip" ...).</summary>
		public string M() {
			return type;
		}

		/// <summary>Sets the local channel number, window and largest packet.</summary>
		public void t(int id, int window, int packet) {
			localId = id;
			localWindow = maxWindow = window;
			maxPacket = packet;
			remoteId = -1;
			closed = closeSent = eofSent = false;
		}

		/// <summary>The local channel number.</summary>
		public int t() {
			return localId;
		}

		/// <summary>The local window: how much data the other end may still send.</summary>
		public int w() {
			return localWindow;
		}

		/// <summary>The largest packet this end takes.</summary>
		public int X() {
			return maxPacket;
		}

		/// <summary>The open confirmation: the other end's channel number, window and largest packet.</summary>
		public void w(int id, long window, int packet) {
			remoteId = id;
			remoteWindow = window;
			remotePacket = packet;
		}

		/// <summary>The other end's channel number (-1 before the open confirmation).</summary>
		public int B() {
			return remoteId;
		}

		/// <summary>The other end's window: how much data this end may still send.</summary>
		public long Pk() {
			return remoteWindow;
		}

		/// <summary>Whether data waits for window room.</summary>
		public bool j() {
			return waiting.Length > 0;
		}

		/// <summary>How much of count bytes may go out now: within the window, the other end's largest packet and most.</summary>
		public int t(int count, int most) {
			long room = Math.Min(remoteWindow, remotePacket > 0 ? remotePacket : most);
			return (int)Math.Max(0, Math.Min(Math.Min(count, most), room));
		}

		/// <summary>Keeps count bytes of data from offset until the window has room.</summary>
		public void H(byte[] data, int offset, int count) {
			waiting.Write(data, offset, count);
		}

		/// <summary>Data sent: the window shrinks.</summary>
		internal void Sent(int count) {
			remoteWindow -= count;
		}

		/// <summary>A window adjust from the other end; returns the data kept back, now due.</summary>
		internal byte[] Widen(long count) {
			remoteWindow += count;
			byte[] kept = waiting.ToArray();
			waiting.SetLength(0);
			return kept;
		}

		/// <summary>Data arrived: the local window shrinks; returns how much to give back (0 while half is left).</summary>
		internal int Received(int count) {
			localWindow -= count;
			if (localWindow >= maxWindow / 2) return 0;
			int back = maxWindow - localWindow;
			localWindow = maxWindow;
			return back;
		}

		/// <summary>The idle timeout in seconds (0: none).</summary>
		public int P() {
			return idleTimeout;
		}

		/// <summary>Sets the idle timeout in seconds.</summary>
		public void C(int seconds) {
			idleTimeout = seconds;
		}

		/// <summary>When the channel times out (Jod.S() milliseconds; 0: never).</summary>
		public long k() {
			return deadline;
		}

		/// <summary>Sets when the channel times out.</summary>
		public void S(long value) {
			deadline = value;
		}

		/// <summary>Whether incoming data is written to an attached stream (1) rather than handed on (0).</summary>
		public int S() {
			return output == null ? 0 : 1;
		}

		/// <summary>Attaches a stream that incoming data is written to (null: hand data on).</summary>
		public void S(JaJ stream) {
			output = stream;
		}

		/// <summary>Writes incoming data to the attached stream.</summary>
		public async Task M(byte[] data) {
			output.Wr(data);
			await Task.FromResult(0);
		}

		/// <summary>The largest piece of data handed on at once (MaxChannelDataLength; 0: as it comes).</summary>
		public int a() {
			return maxDataLength;
		}

		/// <summary>Sets the largest piece of data handed on at once.</summary>
		public void Y(int value) {
			maxDataLength = value;
		}

		/// <summary>The EOL at which incoming data is cut (ChannelDataEOL).</summary>
		public string D() {
			return eol;
		}

		/// <summary>Sets the EOL at which incoming data is cut.</summary>
		public void w(string value) {
			eol = value ?? "";
		}

		/// <summary>Whether the last piece handed on ended at the EOL (ChannelDataEOLFound).</summary>
		public bool V() {
			return eolFound;
		}

		/// <summary>
		/// Incoming data kept until the EOL (or MaxChannelDataLength bytes) arrives, then handed to
		/// the session's DataIn in pieces.
		/// </summary>
		public async Task L(byte[] data) {
			incoming.R(data);
			byte[] mark = JqY.Ux(eol);
			while (incoming.D() > 0) {
				int at = mark.Length > 0 ? incoming.z(mark) : -1;
				int take;
				bool found = false;
				if (at >= 0 && (maxDataLength <= 0 || at <= maxDataLength)) {
					take = at;
					found = true;
				} else if (maxDataLength > 0 && incoming.D() >= maxDataLength) {
					take = maxDataLength;
				} else if (mark.Length == 0) {
					take = incoming.D();
				} else {
					return;
				}
				byte[] piece = incoming.C(0, take);
				incoming.M(0, take + (found ? mark.Length : 0));
				eolFound = found;
				Kf packet = new Kf();
				packet.Ud(piece);
				packet.D();
				await session.Q(this, packet);
			}
		}

		/// <summary>Whether incoming data is handed on (AcceptData).</summary>
		public bool Pf() {
			return acceptData;
		}

		/// <summary>Pauses (false) or resumes (true) handing on incoming data.</summary>
		public async Task US(bool value) {
			acceptData = value;
			if (value && session != null) await session.JQ(true);
		}

		/// <summary>The channel reads its own data packet (channels with mlf set override it).</summary>
		public virtual Task Nb(Kf packet) {
			return Task.FromResult(0);
		}

		/// <summary>Sends data on the channel (as window room allows).</summary>
		public Task UC(byte[] data) {
			return session.M(this, data);
		}

		/// <summary>Sends count bytes of data from offset on the channel.</summary>
		public Task o(byte[] data, int offset, int count) {
			return session.M(this, JqY.S(data, offset, count));
		}

		/// <summary>Sends a packet of this channel (a reply to a channel request).</summary>
		public Task Ue(Kf packet) {
			return session.Uh(packet);
		}

		/// <summary>Changes the local window by count bytes and tells the other end.</summary>
		public async Task j(int count) {
			localWindow += count;
			maxWindow = Math.Max(maxWindow, localWindow);
			await session.Yp(this, count, true);
		}

		/// <summary>Whether the channel is closed (the other end's close arrived).</summary>
		public bool PD() {
			return closed;
		}

		/// <summary>Sets whether the channel is closed (false: open again).</summary>
		public void Uw(bool value) {
			closed = value;
			if (!value) closeSent = false;
		}

		/// <summary>Closes the channel from this end (EOF first when the session says so); PD tells when the other end has closed too.</summary>
		public Task Pe() {
			return session.bL(this);
		}

		/// <summary>The session the channel belongs to.</summary>
		public AsyncSshTransport PS() {
			return session;
		}

		/// <summary>Whether an EOF was sent.</summary>
		public bool Pj() {
			return eofSent;
		}

		/// <summary>Sets whether an EOF was sent.</summary>
		public void UA(bool value) {
			eofSent = value;
		}

		/// <summary>Whether a close was sent.</summary>
		internal bool CloseSent() {
			return closeSent;
		}

		internal void CloseSent(bool value) {
			closeSent = value;
		}

		/// <summary>Closes the channel (EOF first when the session says so), and waits for the other end's close.</summary>
		public async Task PV() {
			await session.bL(this);
		}
	}
}
