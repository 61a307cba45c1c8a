using System;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The request side of the async SFTP engine: requests go out on the SFTP channel with the next
	/// request id (Yj), replies are taken from the list the channel fills (H, by request id; a
	/// status reply that is not the expected one throws, with 1101 + the status as the error
	/// code, unless its status is the one allowed), and the file operations the actions of FJ (Y)
	/// run: open a file (D), read its attributes (B), close a handle (YQ), list a folder (wa), the
	/// downloads (wy pipelined, wB one request at a time) and uploads (wh, wk), queueing a transfer
	/// (gP), reading a link (wQ), making one (wn), the file system's space (wV, statvfs@openssh.com)
	/// and a link's own attributes (wI).
	/// </summary>
	internal sealed partial class AsyncSftpSession {
		/// <summary>Runs an action (FJ).</summary>
		public Task Y(int action) {
			return FJ(action);
		}

		/// <summary>Runs an action (FJ).</summary>
		public Task YR(int action) {
			return FJ(action);
		}

		/// <summary>Connects and logs on when not connected yet.</summary>
		private async Task gg() {
			if (!Ay()) await r(true);
		}

		/// <summary>Logs on again after a reset, when a host is set.</summary>
		private new async Task g() {
			if (AI().Length > 0) await FJ(1);
		}

		/// <summary>The SFTP channel closed (the session's own handling).</summary>
		private Task oo(JCt channel) {
			return base.cA(channel);
		}

		/// <summary>Sends raw data on the SFTP channel.</summary>
		private Task Yk(byte[] data) {
			return M(lgj, data);
		}

		/// <summary>Processes pending events (and stops on an interrupt).</summary>
		private Task wl() {
			return Yh();
		}

		/// <summary>Queues a file argument for the next transfer.</summary>
		private Task Yh(string argument) {
			l.Add(argument);
			return Task.FromResult(0);
		}

		/// <summary>Sends a request with the next request id (INIT has none).</summary>
		internal async Task Yj(Kf request) {
			byte[] bytes = request.k();
			if (bytes[4] != 1) {
				b = b == int.MaxValue ? 1 : b + 1;
				JqY.xO(b, bytes, 5, 4);
			}
			JqY.xO(bytes.Length - 4, bytes, 0, 4);
			w(new Kf(bytes), true);
			await M(lgj, bytes);
		}

		/// <summary>Sends a request and waits for its reply.</summary>
		internal async Task<Kf> t(Kf request, byte type, int allowed, string description) {
			await Yj(request);
			return await H(type, allowed, b, description);
		}

		/// <summary>
		/// Waits for the reply to a request (VERSION for INIT). A status reply sets f; it is
		/// returned when its status is OK or the one allowed, else it throws. The reply is read on
		/// after its request id.
		/// </summary>
		internal async Task<Kf> H(int type, int allowed, int id, string description) {
			Kf reply = null;
			long until = ((Md)this).k() > 0 ? Jod.S() + ((Md)this).k() * 1000L : long.MaxValue;
			while (reply == null) {
				lock (lgw) {
					for (int i = 0; i < lgw.Count; i++) {
						Kf candidate = (Kf)lgw[i];
						bool match = type == 2 ? candidate.C(0) == 2 : candidate.C(0) != 2 && candidate.B() >= 5 && candidate.w(1) == id;
						if (match) {
							reply = candidate;
							lgw.RemoveAt(i);
							break;
						}
					}
				}
				if (reply != null) break;
				if (!Ay()) throw new Jqo(32000, "Connection closed unexpectedly.");
				if (Jod.S() > until) throw new Jqo(201, "Timeout: " + description + ".");
				await bT();
			}
			w(reply, false);
			reply.L(type == 2 ? 1 : 5);
			if (reply.C(0) == 101) {
				f = reply.YD();
				string message = reply.o() >= 4 ? reply.Yo() : "";
				if (f == 0 || f == allowed && allowed != 0) return reply;
				throw new Jqo(1101 + f, description + " failed: " + (message.Length > 0 ? message : "status " + f) + ".");
			}
			if (reply.C(0) != type) throw new Jqo(1102, description + " failed: unexpected reply type " + reply.C(0) + ".");
			return reply;
		}

		/// <summary>Closes a remote handle.</summary>
		internal async Task YQ(byte[] handle) {
			Kf request = JCB.w((byte)4);
			request.Ud(handle);
			await t(request, 101, 0, "Close file handle");
		}

		/// <summary>Opens a remote file for the running action, from offset.</summary>
		private Task<JSv> D(string path, long offset) {
			return Yj(path, offset);
		}

		private string Remote(string path) {
			return path.StartsWith(JCB.S(lhc, JY.bio), StringComparison.Ordinal) ? path : JCB.w(lhc, h, path);
		}

		/// <summary>The attributes of a remote file (follow: of what a link points to).</summary>
		internal async Task<JCe> B(string path, bool follow) {
			Kf request = JCB.w(follow ? (byte)17 : (byte)7);
			request.D(Remote(path), ((JY)this).j());
			if (lgd >= 4) request.UA(-1);
			Kf reply = await t(request, 105, 0, "Get file properties");
			return new JCe(reply, lgd);
		}

		/// <summary>A remote path made absolute by the server (REALPATH).</summary>
		private Task<string> Yg(string path) {
			return wG(path);
		}

		/// <summary>Whether a remote file exists.</summary>
		private Task<bool> Yn(string path) {
			return wX(path);
		}

		/// <summary>Ends the transfers left: local streams closed, remote handles closed.</summary>
		private async Task YE(Joi files) {
			foreach (object item in files) {
				JSv file = (JSv)item;
				try {
					await file.cF();
					if (file.n() != null && Ay()) await YQ(file.n());
				} catch (Jqo) {
				}
			}
			files.Clear();
		}

		private Task wy() {
			return i();
		}

		private Task wB() {
			return Y6();
		}

		private Task wh() {
			return lCc();
		}

		private Task wk() {
			return lCc();
		}

		/// <summary>Lists the remote folder (the remote path; RemoteFile, when set, as a name mask): each entry goes to oh.</summary>
		private async Task wa() {
			string folder = h == null || h.Length == 0 ? "." : h;
			string mask = lgl == null || lgl.Length == 0 || lgl.IndexOf('*') < 0 && lgl.IndexOf('?') < 0 ? "" : lgl;
			lhb.Clear();
			Kf open = JCB.w((byte)11);
			open.D(folder, ((JY)this).j());
			byte[] handle = (await t(open, 102, 0, "Open remote directory")).YW();
			try {
				while (true) {
					Kf read = JCB.w((byte)12);
					read.Ud(handle);
					Kf names = await t(read, 104, 1, "Read remote directory");
					if (AsyncSshTransport.bF(names) == 101) break;
					int count = names.YD();
					for (int i = 0; i < count; i++) {
						string name = names.UQ(((JY)this).j());
						string line = lgd < 4 ? names.UQ(((JY)this).j()) : "";
						JCe attributes = new JCe(names, lgd);
						if (mask.Length > 0 && !AsyncSshTransport.Y(name, mask)) continue;
						oh(new Kv(line.Length > 0 ? line : name, name, attributes.IsDirectory(), attributes.IsSymlink(), attributes.d, YZ(attributes.s)));
					}
				}
			} finally {
				if (Ay()) await YQ(handle);
			}
		}

		/// <summary>Queues a transfer: the remote and the local file.</summary>
		private Task gP() {
			l.Add(lgl);
			l.Add(lgn);
			return Task.FromResult(0);
		}

		/// <summary>Reads what the remote link (RemoteFile) points to.</summary>
		private async Task wQ() {
			lie = await Yz(Remote(lgl));
		}

		/// <summary>Makes a remote link (the path argument) that points to RemoteFile.</summary>
		private async Task wn() {
			Kf request = JCB.w((byte)20);
			request.D(Remote(lgm), ((JY)this).j());
			request.D(Remote(lgl), ((JY)this).j());
			await t(request, 101, 0, "Create symbolic link");
		}

		/// <summary>The size and the free space of the remote file system (statvfs@openssh.com).</summary>
		private async Task wV() {
			Kf request = JCB.w((byte)200);
			request.Ur("statvfs@openssh.com");
			request.D(Remote(h == null || h.Length == 0 ? "." : h), ((JY)this).j());
			Kf reply = await t(request, 201, 0, "Get file system space");
			long blockSize = reply.Yx();
			reply.Yx();
			long blocks = reply.Yx();
			reply.Yx();
			long available = reply.Yx();
			lif = blocks * blockSize;
			lig = available * blockSize;
		}

		/// <summary>The attributes of RemoteFile itself, not of what it links to.</summary>
		private async Task wI() {
			lih = await B(lgl, false);
		}
	}
}
