using System;
using System.IO;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The SFTP channel of the async multi-channel SSH client (JCK, channel type 3): it opens itself
	/// (NA: the channel, the "sftp" subsystem or SftpServerExec, INIT), reads SFTP packets from its
	/// channel data (NQ) and runs the file operations on the remote path (w) and remote file (B):
	/// change folder (av), create (ah), delete (NM), rename (B), check (NW), read and set
	/// attributes (Nx, D), make and remove folders (k, i), list (NJ), read a link (n), download to
	/// the download stream (NE, ag) and upload or append from the upload stream (R, aJ). With the
	/// asynchronous flag an operation returns an id at once and reports its end to the session
	/// (JCK's JCJ callbacks); otherwise it returns "" and throws on failure. Its settings are the
	/// SFTP ones of JCK (GM/ar time format, Gw/k transfer mode, n/aS real path, GO/g packet data,
	/// Ge/S and GJ version, R/ap mask case, GD/aU data limit, V/E and u/B line endings, D/aW and
	/// Gi/aq real-time upload, M/a backslash, GB/ad outstanding packets, z/ak mask delimiter, i/ax
	/// link attributes, GG/aN server command, k/aT file times). The session's own SFTP client (AsyncSftpSession)
	/// hands its work to it when it runs over this channel (Ny, Nx, M, NQ).
	/// </summary>
	internal class JSr : JCh {
		private string timeFormat = "";
		private int transferMode;
		private bool realPath = true;
		private int maxFileData = 32768;
		private int version = 3;
		private int negotiated;
		private bool ignoreMaskCase;
		private long dataLimit;
		private string remotePath = "";
		private string remoteFile = "";
		private string localEol = "\r\n";
		private string serverEol = "\n";
		private bool realTimeUpload;
		private int realTimeAge = 1;
		private bool backslash;
		private int maxOutstanding = 8;
		private string maskDelimiter = ";";
		private bool linkAttributes;
		private JCe attributes;
		private string serverExec = "";
		private bool preserveTime;
		private bool overwrite;
		private JaJ uploadStream;
		private JaJ downloadStream;
		private readonly Joi replies = new Joi();
		private readonly Jqz incoming = new Jqz();
		private int lastId;
		private bool cancelled;

		public JSr(string name) : base(name) {
		}

		// ----- settings -----

		public string GM() { return timeFormat; }
		public void ar(string value) { timeFormat = value ?? ""; }
		public int Gw() { return transferMode; }
		public void k(int value) { transferMode = value; }
		public bool n() { return realPath; }
		public void aS(bool value) { realPath = value; }
		public int GO() { return maxFileData; }
		public void g(int value) { maxFileData = Math.Max(512, value); }
		public int Ge() { return version; }
		public void S(int value) { version = value; }
		public int GJ() { return negotiated; }
		public bool R() { return ignoreMaskCase; }
		public void ap(bool value) { ignoreMaskCase = value; }
		public long GD() { return dataLimit; }
		public void aU(long value) { dataLimit = value; }
		public new string w() { return remotePath; }
		public void aM(string value) { remotePath = value ?? ""; }
		public new string V() { return localEol; }
		public void E(string value) { localEol = value ?? ""; }
		public string u() { return serverEol; }
		public void B(string value) { serverEol = value ?? ""; }
		public new bool D() { return realTimeUpload; }
		public void aW(bool value) { realTimeUpload = value; }
		public int Gi() { return realTimeAge; }
		public void aq(int value) { realTimeAge = value; }
		public new bool M() { return backslash; }
		public void a(bool value) { backslash = value; }
		public int GB() { return maxOutstanding; }
		public void ad(int value) { maxOutstanding = Math.Max(1, value); }
		public string z() { return maskDelimiter; }
		public void ak(string value) { maskDelimiter = value ?? ""; }
		public bool i() { return linkAttributes; }
		public void ax(bool value) { linkAttributes = value; }
		public JCe GQ() { return attributes; }
		public string GG() { return serverExec; }
		public void aN(string value) { serverExec = value ?? ""; }
		public new bool k() { return preserveTime; }
		public void aT(bool value) { preserveTime = value; }
		public new string B() { return remoteFile; }
		public void aa(string value) { remoteFile = value ?? ""; }
		public void aJ(JaJ stream) { uploadStream = stream; }
		public void ag(JaJ stream) { downloadStream = stream; }
		public void M(bool value) { overwrite = value; }

		/// <summary>Forgets the attributes last read (GetSymLinkAttrs changed).</summary>
		public void GT() {
			attributes = null;
		}

		/// <summary>The connection is gone: what the channel read is dropped.</summary>
		public void Gn() {
			lock (replies) replies.Clear();
			incoming.R();
			negotiated = 0;
		}

		/// <summary>Cancels the running operation (the one with the id; a late cancel is ignored).</summary>
		public void aB(string operationId) {
			if (operationId == W) cancelled = true;
		}

		// ----- the channel -----

		/// <summary>Opens the channel, starts SFTP on it and resolves the remote path.</summary>
		public override async Task NA(JCK session) {
			await base.NA(session);
			Gn();
			await session.YV(this, null);
			if (JqY.bL(serverExec)) await session.R(this, "subsystem", "sftp");
			else await session.R(this, "exec", serverExec);
			Kf init = JCB.w((byte)1);
			init.UA(version);
			Kf reply = await Request(init, 2, 0, "FXP initialization");
			negotiated = Math.Min(version, reply.YD());
			if (realPath) remotePath = await Real(remotePath.Length == 0 ? "." : remotePath);
		}

		/// <summary>Channel data: SFTP packets are cut out and kept as replies.</summary>
		public override async Task NQ(Kf packet) {
			incoming.R(packet.YW());
			while (incoming.D() >= 4) {
				byte[] held = incoming.H();
				int length = JqY.Km(held, 0);
				if (held.Length < 4 + length) break;
				Kf reply = new Kf(held, 4, length);
				reply.F();
				lock (replies) JCB.Y(reply, replies);
				incoming.M(0, 4 + length);
			}
			await Task.FromResult(0);
		}

		/// <summary>Sends data the session's own SFTP client made on the channel.</summary>
		public Task Ny(byte[] data) {
			return UC(data);
		}

		/// <summary>Ends the operation the session's SFTP client ran through the channel.</summary>
		public override Task NQ() {
			cancelled = false;
			return Task.FromResult(0);
		}

		private string Charset() {
			return h == null ? "UTF-8" : ((JY)h).j();
		}

		private string Path(string name) {
			if (backslash && name != null) name = name.Replace('\\', '/');
			return JCB.w(false, remotePath, name);
		}

		private async Task<Kf> Request(Kf request, int type, int allowed, string description) {
			byte[] bytes = request.k();
			int id = 0;
			if (bytes[4] != 1) {
				id = lastId = lastId == int.MaxValue ? 1 : lastId + 1;
				JqY.xO(id, bytes, 5, 4);
			}
			JqY.xO(bytes.Length - 4, bytes, 0, 4);
			await UC(bytes);
			long until = h != null && h.k() > 0 ? Jod.S() + h.k() * 1000L : long.MaxValue;
			Kf reply = null;
			while (reply == null) {
				lock (replies) {
					for (int i = 0; i < replies.Count && reply == null; i++) {
						Kf candidate = (Kf)replies[i];
						if (type == 2 ? candidate.C(0) == 2 : candidate.C(0) != 2 && candidate.B() >= 5 && candidate.w(1) == id) {
							reply = candidate;
							replies.RemoveAt(i);
						}
					}
				}
				if (reply != null) break;
				if (PD() || h == null || !h.Ay()) throw new Jqo(32000, "Connection closed unexpectedly.");
				if (cancelled) throw new Jqo(1040, "Operation has been canceled.");
				if (Jod.S() > until) throw new Jqo(201, "Timeout: " + description + ".");
				await h.bT();
			}
			reply.L(type == 2 ? 1 : 5);
			if (reply.C(0) == 101) {
				int status = reply.YD();
				string message = reply.o() >= 4 ? reply.Yo() : "";
				if (status == 0 || status == allowed && allowed != 0) return reply;
				throw new Jqo(1101 + status, description + " failed: " + (message.Length > 0 ? message : "status " + status) + ".");
			}
			if (reply.C(0) != type) throw new Jqo(1102, description + " failed: unexpected reply type " + reply.C(0) + ".");
			return reply;
		}

		private async Task<string> Real(string path) {
			Kf request = JCB.w((byte)16);
			request.D(path, Charset());
			Kf reply = await Request(request, 104, 0, "Canonicalize path");
			reply.YD();
			string real = reply.UQ(Charset());
			return real.EndsWith("/", StringComparison.Ordinal) ? real : real + "/";
		}

		private async Task<byte[]> Open(string path, int flags) {
			Kf request = JCB.w((byte)3);
			request.D(path, Charset());
			request.UA(flags);
			request.UA(0);
			return (await Request(request, 102, 0, "Open remote file")).YW();
		}

		private async Task Close(byte[] handle) {
			Kf request = JCB.w((byte)4);
			request.Ud(handle);
			await Request(request, 101, 0, "Close file handle");
		}

		private async Task Simple(byte type, string description, params string[] paths) {
			Kf request = JCB.w(type);
			foreach (string path in paths) request.D(path, Charset());
			if (type == 14) request.UA(0);
			await Request(request, 101, 0, description);
		}

		private async Task<JCe> Stat(string path) {
			Kf request = JCB.w(linkAttributes ? (byte)7 : (byte)17);
			request.D(path, Charset());
			return new JCe(await Request(request, 105, 0, "Get file properties"), negotiated);
		}

		/// <summary>
		/// Runs an operation: at once (its errors thrown), or with asynchronous set in the
		/// background, returning its id; its end then goes to report (id, error code, text).
		/// </summary>
		private async Task<string> Run(bool asynchronous, Func<Task> operation, Action<string, int, string> report) {
			if (!asynchronous) {
				await operation();
				return "";
			}
			string id = h.NW();
			W = id;
			Task background = Task.Run(async () => {
				await Task.Delay(1);
				int code = 0;
				string text = "";
				try {
					await operation();
				} catch (Exception e) {
					Jqo error = e as Jqo ?? new Jqo(e);
					code = error.n();
					text = error.S();
				}
				report(id, code, text);
			});
			return id;
		}

		// ----- operations -----

		/// <summary>Changes the remote folder (resolved by the server unless real paths are off).</summary>
		public async Task av(string path) {
			string target = JCB.w(false, remotePath, path);
			remotePath = realPath && h != null && h.Ay() ? await Real(target) : target;
		}

		/// <summary>Creates the remote file (empty; an existing one is kept).</summary>
		public Task<string> ah(bool asynchronous) {
			string path = Path(remoteFile);
			return Run(asynchronous, async () => await Close(await Open(path, 2 | 8)), (id, code, text) => h.cA(id, code, text, path, ""));
		}

		/// <summary>Deletes the remote file.</summary>
		public Task<string> NM(bool asynchronous) {
			string path = Path(remoteFile);
			return Run(asynchronous, () => Simple(13, "File delete", path), (id, code, text) => h.cW(id, code, text, path, ""));
		}

		/// <summary>Renames the remote file.</summary>
		public Task<string> B(string newName, bool asynchronous) {
			string from = Path(remoteFile), to = Path(newName);
			return Run(asynchronous, async () => {
				await Simple(18, "File rename", from, to);
				remoteFile = newName;
			}, (id, code, text) => h.m(id, code, text, from, to, ""));
		}

		/// <summary>Whether the remote file exists.</summary>
		public async Task<bool> NW(bool asynchronous) {
			try {
				attributes = await Stat(Path(remoteFile));
				return true;
			} catch (Jqo e) {
				if (e.n() == 1103) return false;
				throw;
			}
		}

		/// <summary>The attributes of the remote file.</summary>
		public async Task<JCe> Nx(bool asynchronous) {
			attributes = await Stat(Path(remoteFile));
			return attributes;
		}

		/// <summary>Sets the attributes of the remote file.</summary>
		public Task<string> D(JCe values, bool asynchronous) {
			string path = Path(remoteFile);
			return Run(asynchronous, async () => {
				Kf request = JCB.w((byte)9);
				request.D(path, Charset());
				values.R(request, negotiated);
				await Request(request, 101, 0, "Set file properties");
				attributes = await Stat(path);
			}, (id, code, text) => h.cQ(id, code, text, path, ""));
		}

		/// <summary>Makes a remote folder.</summary>
		public Task<string> k(string path, bool asynchronous) {
			string target = Path(path);
			return Run(asynchronous, () => Simple(14, "Make directory", target), (id, code, text) => h.Ab(id, code, text, target));
		}

		/// <summary>Removes a remote folder.</summary>
		public Task<string> i(string path, bool asynchronous) {
			string target = Path(path);
			return Run(asynchronous, () => Simple(15, "Remove directory", target), (id, code, text) => h.AA(id, code, text, target));
		}

		/// <summary>What a remote link points to.</summary>
		public async Task<string> n(string path, bool asynchronous) {
			Kf request = JCB.w((byte)19);
			request.D(Path(path), Charset());
			Kf reply = await Request(request, 104, 0, "Read link");
			reply.YD();
			return reply.UQ(Charset());
		}

		/// <summary>Lists the remote folder; entries matching the remote file (a mask, when set) go to the session's DirList.</summary>
		public Task<string> NJ(bool asynchronous) {
			string folder = remotePath.Length == 0 ? "." : remotePath;
			string id = W;
			return Run(asynchronous, async () => {
				Kf open = JCB.w((byte)11);
				open.D(folder, Charset());
				byte[] handle = (await Request(open, 102, 0, "Open remote directory")).YW();
				try {
					while (true) {
						Kf read = JCB.w((byte)12);
						read.Ud(handle);
						Kf names = await Request(read, 104, 1, "Read remote directory");
						if (names.C(0) == 101) break;
						int count = names.YD();
						for (int index = 0; index < count; index++) {
							string name = names.UQ(Charset());
							string line = negotiated < 4 ? names.UQ(Charset()) : "";
							JCe entry = new JCe(names, negotiated);
							if (!Matches(name)) continue;
							h.WZ(W ?? id, new Kv(line.Length > 0 ? line : name, name, entry.IsDirectory(), entry.IsSymlink(), entry.d, JCB.t(entry.s, timeFormat, "MM/dd/yyyy HH:mm:ss")));
						}
					}
				} finally {
					await Close(handle);
				}
			}, (done, code, text) => h.cK(done, code, text, folder, ""));
		}

		private bool Matches(string name) {
			if (JqY.bL(remoteFile) || remoteFile.IndexOf('*') < 0 && remoteFile.IndexOf('?') < 0) return true;
			foreach (string mask in remoteFile.Split(new[] { maskDelimiter.Length > 0 ? maskDelimiter : ";" }, StringSplitOptions.RemoveEmptyEntries)) {
				if (JoM.n(ignoreMaskCase ? name.ToLowerInvariant() : name, ignoreMaskCase ? mask.ToLowerInvariant() : mask)) return true;
			}
			return false;
		}

		/// <summary>Downloads the remote file to the download stream (and the session's Transfer events).</summary>
		public Task<string> NE(bool asynchronous) {
			string path = Path(remoteFile);
			return Run(asynchronous, async () => {
				string id = W ?? "";
				h.N(id, 1, "", path, "", new string[0]);
				byte[] handle = await Open(path, 1);
				long offset = 0;
				try {
					while (dataLimit <= 0 || offset < dataLimit) {
						Kf read = JCB.w((byte)5);
						read.Ud(handle);
						read.UK(offset);
						read.UA(maxFileData);
						Kf reply = await Request(read, 103, 1, "Read remote file");
						if (reply.C(0) == 101) break;
						byte[] data = reply.YW();
						if (dataLimit > 0 && offset + data.Length > dataLimit) data = JqY.S(data, 0, (int)(dataLimit - offset));
						if (transferMode == 1) data = JCB.o(data, JqY.Ux(serverEol), JqY.Ux(localEol), data.Length);
						offset += data.Length;
						if (downloadStream != null) downloadStream.Wr(data);
						bool[] cancel = new bool[1];
						h.A(id, 1, "", path, "", offset, -1, data, cancel);
						if (cancel[0]) break;
					}
				} finally {
					await Close(handle);
					if (downloadStream != null && h.bJ()) downloadStream.QN();
				}
				h.cb(id, 1, "", path, "");
			}, (id, code, text) => h.T(id, code, text, path, "", ""));
		}

		/// <summary>Uploads (upload true) or appends the upload stream to the remote file.</summary>
		public Task<string> R(bool upload, bool asynchronous) {
			string path = Path(remoteFile);
			return Run(asynchronous, async () => {
				if (uploadStream == null) throw new Jqo(1107, "You must set UploadStream before attempting to upload.");
				string id = W ?? "";
				h.N(id, 0, "", path, "", new string[0]);
				byte[] handle = await Open(path, upload ? 2 | 8 | 0x10 : 2 | 4 | 8);
				long offset = 0;
				if (!upload) offset = (await Stat(path)).d;
				try {
					byte[] buffer = new byte[maxFileData];
					int count;
					while ((count = await uploadStream.k(buffer, 0, buffer.Length)) > 0) {
						byte[] data = JqY.S(buffer, 0, count);
						if (transferMode == 1) data = JCB.o(data, JqY.Ux(localEol), JqY.Ux(serverEol), data.Length);
						Kf write = JCB.w((byte)6);
						write.Ud(handle);
						write.UK(offset);
						write.Ud(data);
						await Request(write, 101, 0, "Write remote file");
						offset += data.Length;
						bool[] cancel = new bool[1];
						h.A(id, 0, "", path, "", offset, -1, data, cancel);
						if (cancel[0]) break;
					}
				} finally {
					await Close(handle);
					if (h.bJ()) uploadStream.QN();
				}
				h.cb(id, 0, "", path, "");
			}, (id, code, text) => h.O(id, code, text, path, "", ""));
		}

		/// <summary>Sets the remote path and file the session's own SFTP client works with.</summary>
		public async Task M(string path, string file) {
			if (!JqY.bL(path)) await av(path);
			remoteFile = file ?? "";
		}
	}
}
