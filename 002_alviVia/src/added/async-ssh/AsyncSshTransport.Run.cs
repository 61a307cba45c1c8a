using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The wire side of the async SSH transport: incoming bytes (N) are the server's lines until its
	/// version line (read by DN), then binary packets (decrypted through Y, MAC-checked, expanded)
	/// that go to the exchange waiting for their type (Yo) or else to the message handler (cc);
	/// outgoing packets go through w (framed and sent by YR). Also the channel operations the
	/// handlers and the clients call (send with the window, window adjust, close, open from the
	/// other end) and the session's service request and disconnect.
	/// </summary>
	internal abstract partial class AsyncSshTransport {
		private sealed class Waiter {
			public readonly byte[] Types;
			public readonly TaskCompletionSource<Kf> Reply = new TaskCompletionSource<Kf>();

			public Waiter(byte[] types) {
				Types = types ?? JY.bil;
			}

			public bool Takes(byte type) {
				return Types.Length == 0 || Array.IndexOf(Types, type) >= 0;
			}
		}

		private readonly List<string> lines = new List<string>();
		private readonly List<Waiter> waiters = new List<Waiter>();
		private bool binary;
		private int inLength = -1;
		private string kerberosSpn = "";

		// ----- receiving -----

		/// <summary>Data from the connection: a line before the version line, afterwards packet bytes.</summary>
		public override async Task N(byte[] data, bool eol) {
			if (!binary) {
				string line = JqY.z(data);
				lock (lines) {
					lines.Add(line);
				}
				if (line.StartsWith("SSH-", StringComparison.Ordinal)) {
					// The packets after the version line wait until the key exchange starts (Jq resumes).
					binary = true;
					QK(false);
					JD(JY.bil);
					await JQ(false).ConfigureAwait(false);
				}
				return;
			}
			mfv.R(data);
			try {
				Kf packet;
				while ((packet = Next()) != null) {
					await Dispatch(packet).ConfigureAwait(false);
				}
			} catch (Exception e) {
				Jqo error = e as Jqo ?? new Jqo(e, 1015, "Packet processing failed: " + Jqo.B(e));
				Fail(error);
				N(error);
				if (e is Jqo && ((Jqo)e).n() >= 1014 && ((Jqo)e).n() <= 1027 || !(e is Jqo)) await d(false, true).ConfigureAwait(false);
			}
		}

		/// <summary>The next line the server sent before its version line (up to most characters), waiting for it.</summary>
		protected internal async Task<string> DN(int most) {
			int waited = 0;
			while (true) {
				lock (lines) {
					if (lines.Count > 0) {
						string line = lines[0];
						lines.RemoveAt(0);
						return line.Length > most ? line.Substring(0, most) : line;
					}
				}
				if (!Ay()) throw new Jqo(1001, "Connection closed while reading the remote version string.");
				if (k() > 0 && waited > k() * ((Md)this).w) throw new Jqo(201, "Timeout while reading the remote version string.");
				await Task.Delay(10).ConfigureAwait(false);
				waited += 10;
			}
		}

		/// <summary>Sends a line (the version string) ended by CR LF.</summary>
		protected internal Task Ds(string line) {
			return bQ(JqY.Ux(line + "\r\n"));
		}

		/// <summary>
		/// Takes one whole packet out of the bytes received, or null while it is incomplete: the
		/// first block is decrypted to learn the length (with encrypt-then-MAC the length is plain
		/// and the MAC is checked before decrypting), then the rest; the MAC covers the sequence
		/// number and the packet. The payload is expanded when compression is on.
		/// </summary>
		private Kf Next() {
			byte[] held = mfv.H();
			int block = Math.Max(mei, 8);
			if (Et()) {
				if (held.Length < 4) return null;
				int total = 4 + (mdy.StartsWith("chacha20", StringComparison.Ordinal) ? ((JCg)meh).M(held, 0, mdv, null, 0) : JqY.Km(held, 0)) + 16;
				if (held.Length < total) return null;
				mem = men = 0;
				Y(held, 0, total);
				if (men < total) throw new Jqo(1015, "Packet decryption failed.");
				mfv.M(0, total);
				return Payload(JqY.S(mej, 0, total - 16));
			}
			if (inLength < 0) {
				if (met) {
					if (held.Length < 4) return null;
					inLength = 4 + JqY.Km(held, 0);
				} else {
					if (held.Length < block) return null;
					mem = men = 0;
					Y(held, 0, block);
					inLength = 4 + JqY.Km(mej, 0);
				}
				if (inLength < 16 || inLength > 262144 + 4) throw new Jqo(1015, "Invalid packet length: " + (inLength - 4) + ".");
			}
			if (held.Length < inLength + mev) return null;
			byte[] mac = JqY.S(held, inLength, mev);
			if (met) {
				Check(held, mac);
				mem = men = 4;
				Array.Copy(held, 0, mej, 0, 4);
				Y(held, 4, inLength - 4);
			} else {
				Y(held, block, inLength - block);
				Check(JqY.S(mej, 0, inLength), mac);
			}
			byte[] packet = JqY.S(mej, 0, inLength);
			mfv.M(0, inLength + mev);
			inLength = -1;
			return Payload(packet);
		}

		private void Check(byte[] packet, byte[] mac) {
			if (meq == null || mev == 0) return;
			meq.Initialize();
			byte[] sequence = JqY.bw(mez);
			meq.TransformBlock(sequence, 0, sequence.Length, sequence, 0);
			meq.TransformBlock(packet, 0, Math.Min(packet.Length, inLength), packet, 0);
			meq.TransformFinalBlock(new byte[0], 0, 0);
			byte[] expected = meq.Hash;
			for (int i = 0; i < mev; i++) {
				if (expected[i] != mac[i]) throw new Jqo(1016, "MAC verification failed on incoming packet.");
			}
		}

		private Kf Payload(byte[] packet) {
			mez++;
			int padding = packet[4];
			int count = packet.Length - 5 - padding;
			if (count < 1) throw new Jqo(1015, "Invalid packet padding.");
			byte[] payload = JqY.S(packet, 5, count);
			if (mfd != null) {
				int skip = 0;
				if (!mfe) {
					skip = 2;
					mfe = true;
				}
				mfd.M(payload, skip, payload.Length - skip);
				Jqz expanded = new Jqz();
				int read;
				while ((read = mfd.w(mkl, 0, mkl.Length)) > 0) expanded.k(mkl, 0, read);
				payload = expanded.H();
			}
			Kf message = new Kf(payload);
			message.F();
			YR(message, false);
			return message;
		}

		/// <summary>A packet goes to the exchange waiting for its type, else to the message handler.</summary>
		private async Task Dispatch(Kf packet) {
			byte type = packet.C(0);
			Waiter taker = null;
			lock (waiters) {
				foreach (Waiter waiter in waiters) {
					if (waiter.Takes(type) && !(mcm != 4 && type >= 20 && type < 50)) {
						taker = waiter;
						break;
					}
				}
				if (taker != null) waiters.Remove(taker);
			}
			if (taker != null) {
				taker.Reply.TrySetResult(packet);
				return;
			}
			if (type == 97 && packet.B() >= 5) {
				JCt closing = (JCt)alviVia.Jq.O(mci, packet.w(1).ToString());
				if (closing != null) closing.Uw(true);
			}
			await cc(packet).ConfigureAwait(false);
		}

		private void Fail(Jqo error) {
			List<Waiter> all;
			lock (waiters) {
				all = new List<Waiter>(waiters);
				waiters.Clear();
			}
			foreach (Waiter waiter in all) waiter.Reply.TrySetException(error);
		}

		/// <summary>The connection closed: exchanges still waiting fail, and the next connection starts with lines again.</summary>
		public override async Task W(int code, string description) {
			binary = false;
			inLength = -1;
			mfv.R();
			lock (lines) {
				lines.Clear();
			}
			Fail(new Jqo(1001, "Connection closed by remote host" + (description != null && description.Length > 0 ? ": " + description : ".")));
			await base.W(code, description).ConfigureAwait(false);
		}

		/// <summary>Sends a request (unless send is false) and waits for a reply of one of the types (any type when none is given).</summary>
		protected internal async Task<Kf> Yo(Kf request, byte[] types, bool send) {
			Waiter waiter = new Waiter(types);
			lock (waiters) {
				waiters.Add(waiter);
			}
			try {
				if (send) await Uh(request).ConfigureAwait(false);
				Task done = waiter.Reply.Task;
				int seconds = k();
				while (!done.IsCompleted) {
					if (!Ay()) throw new Jqo(1001, "Connection lost while waiting for a reply.");
					Task delay = Task.Delay(seconds > 0 ? seconds * ((Md)this).w : 1000);
					if (await Task.WhenAny(done, delay).ConfigureAwait(false) == delay && seconds > 0 && !done.IsCompleted) {
						throw new Jqo(201, "Timeout while waiting for a reply from the SSH host.");
					}
				}
				return await waiter.Reply.Task.ConfigureAwait(false);
			} finally {
				lock (waiters) {
					waiters.Remove(waiter);
				}
			}
		}

		// ----- sending -----

		/// <summary>Sends a packet once the session is ready.</summary>
		protected internal Task Uh(Kf packet) {
			return w(packet, false, false);
		}

		/// <summary>Sends a packet; a key exchange packet (rekeying) goes out during the exchange.</summary>
		protected internal Task k(Kf packet, bool rekeying) {
			return w(packet, rekeying, false);
		}

		/// <summary>Frames and sends a packet (YR).</summary>
		protected internal Task w(Kf packet, bool rekeying, bool noWait) {
			return YR(packet, rekeying, noWait);
		}

		/// <summary>Checked before each packet goes out: the connection must be up.</summary>
		protected internal async Task OU(bool noWait) {
			if (!Ay()) throw new Jqo(1001, "Action impossible while not connected.");
			await Task.FromResult(0);
		}

		/// <summary>Sends count bytes of data from offset on a channel now (one data packet).</summary>
		protected internal async Task j(JCt channel, byte[] data, int offset, int count) {
			Kf packet = Ud(94);
			packet.UA(channel.B());
			packet.Y(data, offset, count);
			channel.Sent(count);
			await Uh(packet).ConfigureAwait(false);
		}

		/// <summary>Sends data on a channel as far as the other end's window allows; the rest waits for a window adjust.</summary>
		private async Task Send(JCt channel, byte[] data) {
			int offset = 0;
			while (offset < data.Length) {
				int count = channel.Pk() > 0 ? channel.t(data.Length - offset, mcl) : 0;
				if (count <= 0) {
					channel.H(data, offset, data.Length - offset);
					return;
				}
				await j(channel, data, offset, count).ConfigureAwait(false);
				offset += count;
			}
		}

		/// <summary>Sends count bytes of data from offset on a channel as far as its window allows (the rest waits for a window adjust).</summary>
		protected internal Task Y(JCt channel, byte[] data, int offset, int count) {
			return Send(channel, JqY.S(data, offset, count));
		}

		/// <summary>Sends data on a channel and waits (up to the timeout) until all of it is out.</summary>
		protected internal async Task n(JCt channel, byte[] data) {
			await M(channel, data).ConfigureAwait(false);
			long until = Jod.S() + k() * ((Md)this).w;
			while (channel.j()) {
				if (!Ay()) throw new Jqo(1001, "Connection lost while sending channel data.");
				if (Jod.S() > until) throw new Jqo(201, "Timeout while sending channel data.");
				await bT().ConfigureAwait(false);
			}
		}

		/// <summary>Sends data on the channel with the given id.</summary>
		protected internal Task V(string channelId, byte[] data) {
			return scV(channelId, data);
		}

		// ----- channels -----

		/// <summary>The channel a channel message is for (its recipient number); data counts against the local window.</summary>
		protected internal async Task<JCt> Ys(Kf message, bool data) {
			int id = message.YD();
			JCt channel = (JCt)alviVia.Jq.O(mci, id.ToString());
			if (channel == null) {
				OY("Received a message for unknown channel [" + id + "].");
				return null;
			}
			byte type = message.C(0);
			if (data && (type == 94 || type == 95)) {
				int at = message.Y() + (type == 95 ? 4 : 0);
				int back = channel.Received(message.w(at));
				if (back > 0) await Yp(channel, back, true).ConfigureAwait(false);
			}
			return channel;
		}

		/// <summary>The other end widened a channel's window: what waited goes out.</summary>
		protected internal async Task Yp(JCt channel, int count) {
			byte[] kept = channel.Widen(count & 0xFFFFFFFFL);
			if (kept.Length > 0) await Send(channel, kept).ConfigureAwait(false);
		}

		/// <summary>Gives the other end count more bytes of a channel's window (local).</summary>
		protected internal async Task Yp(JCt channel, int count, bool local) {
			if (channel.B() < 0 || !Ay()) return;
			Kf packet = Ud(93);
			packet.UA(channel.B());
			packet.UA(count);
			await Uh(packet).ConfigureAwait(false);
		}

		/// <summary>After a key exchange: a channel whose window ran out gets it back.</summary>
		protected internal async Task bM(JCt channel) {
			int back = channel.Received(0);
			if (back > 0) await Yp(channel, back, true).ConfigureAwait(false);
		}

		/// <summary>After a key exchange: channel data held back goes out, then the other end has interval milliseconds.</summary>
		protected internal async Task Ob(int interval) {
			foreach (object value in new ArrayList(mci.Values)) {
				JCt channel = value as JCt;
				if (channel != null && channel.j()) await Yp(channel, 0).ConfigureAwait(false);
			}
			await Task.Delay(interval).ConfigureAwait(false);
		}

		/// <summary>Closes a channel: an EOF first (SendEOFBeforeCloseChannel), then the close, once (the other end's close marks it closed).</summary>
		protected internal async Task bL(JCt channel) {
			if (!channel.CloseSent() && channel.B() >= 0 && Ay()) {
				channel.CloseSent(true);
				if (mfj && !channel.Pj()) {
					Kf eof = Ud(96);
					eof.UA(channel.B());
					await Uh(eof).ConfigureAwait(false);
					channel.UA(true);
				}
				Kf close = Ud(97);
				close.UA(channel.B());
				await Uh(close).ConfigureAwait(false);
			}
		}

		/// <summary>The other end opened a channel (after authentication): it is taken and confirmed.</summary>
		protected internal async Task NW(Kf message) {
			string type = message.Yo();
			int sender = message.YD();
			int window = message.YD();
			int packet = message.YD();
			JCt channel = NW(type);
			channel.w(sender, window & 0xFFFFFFFFL, packet);
			Kf confirm = Ud(91);
			confirm.UA(sender);
			confirm.UA(channel.t());
			confirm.UA(channel.w());
			confirm.UA(channel.X());
			await Uh(confirm).ConfigureAwait(false);
			OY("Accepted \"" + type + "\" channel [" + channel.L() + "] opened by the remote host.");
		}

		/// <summary>A channel reached its end of data (EOF).</summary>
		protected internal virtual Task cW(JCt channel) {
			return Task.FromResult(0);
		}

		/// <summary>Extended data (stderr) arrived on a channel.</summary>
		protected internal virtual Task Qs(JCt channel, Kf packet) {
			return Task.FromResult(0);
		}

		/// <summary>Sends what channels hold back as far as their windows allow.</summary>
		private async Task Ei() {
			await Ob(0).ConfigureAwait(false);
		}

		/// <summary>The channel checks: idle timeouts and keep-alive.</summary>
		private Task E() {
			return Jd();
		}

		/// <summary>Sends what one channel holds back.</summary>
		private async Task Ow(int channelId) {
			JCt channel = bw(channelId.ToString());
			if (channel.j()) await Yp(channel, 0).ConfigureAwait(false);
		}

		// ----- session -----

		/// <summary>Asks for a service ("ssh-userauth") and waits for it to be accepted.</summary>
		protected internal async Task bj(string service) {
			Kf request = Ud(5);
			request.Ur(service);
			await Yo(request, new byte[] { 6 }).ConfigureAwait(false);
		}

		/// <summary>Sends a disconnect message (code and description).</summary>
		protected internal async Task E(int code, string description) {
			if (!Ay()) return;
			Kf packet = Ud(1);
			packet.UA(code);
			packet.Ur(description);
			packet.Ur("");
			try {
				await Uh(packet).ConfigureAwait(false);
			} catch (Jqo) {
			}
		}

		/// <summary>Starts an operation: an error an earlier one recorded no longer counts.</summary>
		internal virtual void bO() {
			DR();
		}

		/// <summary>Interrupts the operation that runs.</summary>
		public virtual Task bv() {
			return cd();
		}

		/// <summary>Processes pending events once.</summary>
		public virtual Task bU() {
			return cT(0);
		}

		/// <summary>The main transfer of a client (a download); the session alone has none.</summary>
		public virtual Task i() {
			return Task.FromResult(0);
		}

		/// <summary>Whether passwords are masked in the packet log.</summary>
		protected internal bool Fr() {
			return true;
		}

		/// <summary>Compares two texts ignoring case: 0 when equal.</summary>
		public int E(string a, string b) {
			return JY.f(a, b);
		}

		/// <summary>Sets whether incoming data is handed on (AcceptData; a reset turns it back on).</summary>
		public void o(bool value) {
			Task changed = JQ(value);
		}

		/// <summary>Whether a stream the caller gave for a transfer is closed when the transfer ends (CloseStreamAfterTransfer).</summary>
		public bool bJ() {
			return cdk;
		}

		/// <summary>The Kerberos service principal (KerberosSPN; empty: host/&lt;server&gt;).</summary>
		public string FV() {
			return kerberosSpn;
		}

		/// <summary>Custom authentication: the server's packet handed to the SSHCustomAuth event as hex.</summary>
		protected internal async Task<string> UK(byte[] packet) {
			await Task.FromResult(0);
			return JCN.M(packet);
		}

		/// <summary>Custom authentication: the event's hex reply as the packet to send.</summary>
		protected internal async Task<byte[]> Ur(string packet) {
			await Task.FromResult(0);
			return JCN.a(packet);
		}

		/// <summary>The settings the transport does not know go to the engine base (after KerberosSPN).</summary>
		protected internal async Task<string> OA(Jqu setting) {
			if (setting.mQ("KerberosSPN")) {
				if (setting.mx()) return kerberosSpn;
				kerberosSpn = setting.mJ();
				return "";
			}
			return await base.U(setting).ConfigureAwait(false);
		}
	}
}
