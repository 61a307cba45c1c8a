using System;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The FTP client's (RFC 959, TLS by RFC 4217, EPSV/EPRT by RFC 2428) commands and replies and
	/// the bodies of its operations. hy(op) runs one operation on a logged-on connection: 0 log on,
	/// 1 download (RETR), 2 upload (STOR), 3 append (APPE), 4 list names (NLST), 5 list (LIST),
	/// 6 delete (DELE), 7 rename (RNFR/RNTO), 8 store unique (STOU), 9 log off (QUIT), 10 make a
	/// directory (MKD), 11 remove one (RMD), 12 abort (ABOR), 13 list facts (MLSD), 17 a command of
	/// its own. A transfer's data connection (Y, hB) is opened by OpenDataConnection and waits in
	/// its connected event until the command was accepted (Y.P()); Eq waits for it to end and reads
	/// the transfer's last reply.
	/// </summary>
	internal sealed partial class AsyncFtpSession : Sz {
		/// <summary>Data connections in the clear (no PROT P) even when the control connection runs TLS.</summary>
		private bool dla;
		/// <summary>AUTH SSL rather than AUTH TLS.</summary>
		private bool dlb;
		/// <summary>Connect passive data connections to the control connection's host, not the one PASV names.</summary>
		private bool dlu;
		/// <summary>The virtual host sent with HOST ("" for none).</summary>
		private string e = "";
		/// <summary>Whether the session is logged on.</summary>
		private bool K;
		/// <summary>Whether TLS is shut down gracefully.</summary>
		private bool R;
		/// <summary>The command of SendCommand (hy(17)).</summary>
		private string v = "";
		/// <summary>Whether listed names are filtered by the pattern o.</summary>
		private bool ii;
		private string o = "";
		/// <summary>Whether events raised on another thread wait for the owner's thread to fire them (in cT).</summary>
		private bool c;
		private string remotePath = "";
		private bool maskSensitive = true;

		public override Task AA() {
			return EW();
		}

		public Task cz(string command) {
			return hQ(command);
		}

		public bool Fr() {
			return maskSensitive;
		}

		public void QN(bool value) {
			maskSensitive = value;
		}

		private void a(JaJ stream) {
			epe = stream;
		}

		private void be(bool connecting) {
			if (connecting) K = false;
		}

		// ---- launchers of the first commit's state machines ----

		public Task z(string path) {
			da m = new da { v = AsyncTaskMethodBuilder.Create(), dmu = this, G = path, n = -1 };
			m.v.Start(ref m);
			return m.v.Task;
		}

		public Task<string> V() {
			db m = new db { v = AsyncTaskMethodBuilder<string>.Create(), a = this, b = -1 };
			m.v.Start(ref m);
			return m.v.Task;
		}

		public Task cn(int mode) {
			dc m = new dc { U = AsyncTaskMethodBuilder.Create(), S = this, J = mode, f = -1 };
			m.U.Start(ref m);
			return m.U.Task;
		}

		public Task<long> H() {
			de m = new de { s = AsyncTaskMethodBuilder<long>.Create(), k = this, a = -1 };
			m.s.Start(ref m);
			return m.s.Task;
		}

		public new Task<string> k() {
			dd m = new dd { Y = AsyncTaskMethodBuilder<string>.Create(), dmy = this, a = -1 };
			m.Y.Start(ref m);
			return m.Y.Task;
		}

		public Task<bool> i() {
			dK m = new dK { s = AsyncTaskMethodBuilder<bool>.Create(), d = this, b = -1 };
			m.s.Start(ref m);
			return m.s.Task;
		}

		public Task X() {
			dO m = new dO { dnb = AsyncTaskMethodBuilder.Create(), a = this, I = -1 };
			m.dnb.Start(ref m);
			return m.dnb.Task;
		}

		public new Task g() {
			dW m = new dW { I = AsyncTaskMethodBuilder.Create(), O = this, t = -1 };
			m.I.Start(ref m);
			return m.I.Task;
		}

		public Task ci(string fileName) {
			di m = new di { s = AsyncTaskMethodBuilder.Create(), I = this, B = fileName, h = -1 };
			m.s.Start(ref m);
			return m.s.Task;
		}

		/// <summary>Reset: closes the connections and gives every setting its default.</summary>
		public override Task U() {
			dt m = new dt { dnd = AsyncTaskMethodBuilder.Create(), dne = this, I = -1 };
			m.dnd.Start(ref m);
			return m.dnd.Task;
		}

		// ---- commands and replies ----

		/// <summary>The code of the last reply (0 when it has none).</summary>
		private int Code() {
			int code;
			return epb.Length >= 3 && int.TryParse(epb.Substring(0, 3), NumberStyles.None, CultureInfo.InvariantCulture, out code) ? code : 0;
		}

		private async Task Send(string line, string trail) {
			FirePITrail(0, trail);
			await bQ(bit.k(line + "\r\n")).ConfigureAwait(false);
		}

		/// <summary>Reads a reply to its last line: the rest of one whose first line epb holds, else a new one.</summary>
		private async Task hp(bool check) {
			await JQ(true).ConfigureAwait(false);
			if (!(epb.Length > 3 && epb[3] == '-')) {
				await Kd().ConfigureAwait(false);
				FirePITrail(1, epb);
			}
			if (epb.Length > 3 && epb[3] == '-') {
				string code = epb.Substring(0, 3);
				do {
					await Kd().ConfigureAwait(false);
					FirePITrail(1, epb);
				} while (!(epb.StartsWith(code, StringComparison.Ordinal) && (epb.Length == 3 || epb[3] == ' ')));
			}
			if (check) await P(true, true).ConfigureAwait(false);
		}

		/// <summary>Throws the last reply when it is a transient (4xx, transient) or permanent (5xx, permanent) failure.</summary>
		private Task P(bool transient, bool permanent) {
			int code = Code();
			if ((transient && code >= 400 && code < 500) || (permanent && code >= 500) || code == 0 && epb.Length > 0 && permanent) {
				throw new Jqo(code == 0 ? 141 : code, epb);
			}
			return Task.FromResult(0);
		}

		/// <summary>Sends command with its argument; with reply, reads and checks the reply. mask hides the argument in the PITrail.</summary>
		private async Task G(string command, string argument, bool mask, bool reply) {
			string line = argument == null || argument.Length == 0 ? command : command + " " + argument;
			await Send(line, mask && maskSensitive ? command + " ********" : line).ConfigureAwait(false);
			if (reply) await hp(true).ConfigureAwait(false);
		}

		private Task w(string command, string argument) {
			return G(command, argument, command == "PASS" || command == "ACCT", true);
		}

		/// <summary>Sends a command line and reads and checks its reply.</summary>
		private Task hE(string line) {
			return G(line, null, false, true);
		}

		// ---- operations ----

		private long StartByte() {
			long start;
			return long.TryParse(dlh, NumberStyles.None, CultureInfo.InvariantCulture, out start) ? start : 0;
		}

		/// <summary>Connects, secures and logs on unless that is done, then sets the session's state.</summary>
		private async Task Ready() {
			await EnsureConnectedAsync().ConfigureAwait(false);
			if (K) return;
			await OE().ConfigureAwait(false);
			if (J != 0) await hE(J == 1 ? "TYPE A" : "TYPE I").ConfigureAwait(false);
			if (dmo) await hE("MODE Z").ConfigureAwait(false);
			if (remotePath.Length > 0) await w("CWD", remotePath).ConfigureAwait(false);
		}

		private async Task Operation(int op) {
			if (op == 12) {
				await Abort().ConfigureAwait(false);
				return;
			}
			if (op == 9 && !Ay()) return;
			bO();
			dlg = op + 1;
			try {
				await Ready().ConfigureAwait(false);
				switch (op) {
					case 1: await Download().ConfigureAwait(false); break;
					case 2: await Upload("STOR", false).ConfigureAwait(false); break;
					case 3: await Upload("APPE", false).ConfigureAwait(false); break;
					case 8: await Upload("STOU", true).ConfigureAwait(false); break;
					case 4: await List("NLST", 4).ConfigureAwait(false); break;
					case 5: await List("LIST", 5).ConfigureAwait(false); break;
					case 13: await List("MLSD", 6).ConfigureAwait(false); break;
					case 6: await w("DELE", Ek()).ConfigureAwait(false); break;
					case 7:
						await G("RNFR", Ek(), false, false).ConfigureAwait(false);
						await hp(false).ConfigureAwait(false);
						if (Code() != 350) await P(true, true).ConfigureAwait(false);
						await w("RNTO", dlr).ConfigureAwait(false);
						hd(dlr);
						break;
					case 9:
						try {
							await hE("QUIT").ConfigureAwait(false);
						} catch (Jqo) {
							// The server may close the connection as it answers QUIT.
						}
						K = false;
						await r(false).ConfigureAwait(false);
						while (Ay()) await hx(10).ConfigureAwait(false);
						break;
					case 10: await w("MKD", Ek()).ConfigureAwait(false); break;
					case 11: await w("RMD", Ek()).ConfigureAwait(false); break;
					case 17: await hE(v).ConfigureAwait(false); break;
				}
			} finally {
				dlg = 0;
			}
		}

		private async Task Abort() {
			if (!Ay()) return;
			await Send("ABOR", "ABOR").ConfigureAwait(false);
			Y.u(0);
			await Y.B(false).ConfigureAwait(false);
			await Y.d(false, true).ConfigureAwait(false);
			await hp(false).ConfigureAwait(false);
		}

		/// <summary>Opens the data connection, sends the transfer command (after REST for a start byte) and waits for the transfer to end.</summary>
		private async Task DataCommand(string command, long start) {
			dmk = new he(this, biz);
			await OpenDataConnection().ConfigureAwait(false);
			try {
				if (start > 0) {
					await G("REST", start.ToString(CultureInfo.InvariantCulture), false, false).ConfigureAwait(false);
					await hp(false).ConfigureAwait(false);
					if (Code() != 350) await P(true, true).ConfigureAwait(false);
				}
				await Send(command, command).ConfigureAwait(false);
				await hp(false).ConfigureAwait(false);
				await P(true, true).ConfigureAwait(false);
			} catch (Exception) {
				Y.u(0);
				await Y.B(false).ConfigureAwait(false);
				await Y.d(false, true).ConfigureAwait(false);
				throw;
			}
			int open = epb.IndexOf('(');
			int bytes = epb.IndexOf(" bytes", StringComparison.Ordinal);
			long size;
			if (open > 0 && bytes > open && long.TryParse(epb.Substring(open + 1, bytes - open - 1), out size)) eph[1].x = size + start;
			Y.P();
			await Eq().ConfigureAwait(false);
		}

		/// <summary>Waits for the data connection of a transfer to end, then reads and checks the transfer's last reply.</summary>
		private async Task EqBody() {
			while (Y.a() != 0 || !Y.tA()) {
				await cT(10).ConfigureAwait(false);
			}
			Y.V();
			await hp(true).ConfigureAwait(false);
		}

		private async Task Download() {
			long start = StartByte();
			JaJ target = null;
			FileStream file = null;
			if (base.i.Length > 0) {
				bool exists = File.Exists(base.i);
				if (exists && !ED() && start == 0) throw new Jqo(1108, "Cannot download file: LocalFile exists and Overwrite is set to false.");
				try {
					file = new FileStream(base.i, start > 0 ? FileMode.Append : FileMode.Create, FileAccess.Write);
				} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
					throw new Jqo(e, 306, "Cannot create file: " + e.Message);
				}
				target = new JaJ(file);
			} else if (epe != null) {
				target = epe;
			}
			eph[1].x = 0;
			Y.P(target);
			Y.j(0);
			Y.u(target != null ? 3 : 1);
			try {
				await DataCommand("RETR " + Ek(), start).ConfigureAwait(false);
			} finally {
				if (file != null) file.Dispose();
			}
		}

		private async Task Upload(string command, bool unique) {
			long start = StartByte();
			FileStream file = null;
			JaJ source = base.v;
			if (base.i.Length > 0) {
				if (!File.Exists(base.i)) throw new Jqo(1107, "Cannot upload file: LocalFile does not exist.");
				try {
					file = new FileStream(base.i, FileMode.Open, FileAccess.Read, FileShare.Read);
					if (start > 0) file.Seek(start, SeekOrigin.Begin);
				} catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) {
					throw new Jqo(e, 303, "Cannot open LocalFile: " + e.Message);
				}
				eph[0].x = file.Length;
				source = new JaJ(file);
			}
			if (source == null) throw new Jqo(1107, "You must set LocalFile or UploadStream before attempting to upload.");
			Y.X(source);
			Y.j(start);
			Y.u(2);
			try {
				await DataCommand(unique || Ek().Length == 0 ? command : command + " " + Ek(), unique ? 0 : start).ConfigureAwait(false);
			} finally {
				if (file != null) file.Dispose();
			}
			int name = epb.IndexOf("FILE: ", StringComparison.Ordinal);
			if (unique && name > 0) hd(epb.Substring(name + 6).Trim());
		}

		private async Task List(string command, int kind) {
			dml.Clear();
			Y.u(kind);
			string mask = Ek();
			await DataCommand(mask.Length > 0 ? command + " " + mask : command, 0).ConfigureAwait(false);
		}

		// ---- the bodies of the state machines in AsyncFtpSession.Run.cs ----

		private async Task<string> FileTimeRaw() {
			await Ready().ConfigureAwait(false);
			await w("MDTM", Ek()).ConfigureAwait(false);
			return epb.Length > 4 ? epb.Substring(4).Trim() : "";
		}

		private async Task<string> FileTimeLocal() {
			return hS(await Eg().ConfigureAwait(false));
		}

		private async Task<long> FileSize() {
			await Ready().ConfigureAwait(false);
			await w("SIZE", Ek()).ConfigureAwait(false);
			long size;
			if (epb.Length < 5 || !long.TryParse(epb.Substring(4).Trim(), out size)) throw new Jqo(141, "FTP protocol error: cannot parse file size (" + epb + ").");
			return size;
		}

		/// <summary>The size of RemoteFile as the server's listing gives it (-1 when it lists no such file).</summary>
		private async Task<long> EXBody() {
			await List("LIST", 5).ConfigureAwait(false);
			foreach (Kv entry in dml) {
				if (!entry.V()) return entry.F();
			}
			return -1;
		}

		private async Task<bool> ES() {
			await Ready().ConfigureAwait(false);
			await G("SIZE", Ek(), false, false).ConfigureAwait(false);
			await hp(false).ConfigureAwait(false);
			if (Code() == 550) return false;
			await P(true, true).ConfigureAwait(false);
			return true;
		}

		public async Task<string> EU() {
			await Ready().ConfigureAwait(false);
			await hE("PWD").ConfigureAwait(false);
			int first = epb.IndexOf('"');
			int last = epb.LastIndexOf('"');
			return first >= 0 && last > first ? epb.Substring(first + 1, last - first - 1).Replace("\"\"", "\"") : epb.Substring(Math.Min(4, epb.Length));
		}

		/// <summary>Sets the remote path; on a logged-on connection it is changed to at once (CWD).</summary>
		public async Task hU(string path) {
			remotePath = path ?? "";
			if (K && remotePath.Length > 0) await w("CWD", remotePath).ConfigureAwait(false);
		}

		private async Task SetTransferMode(int mode) {
			if (mode < 0 || mode > 2) throw new Jqo(202, "Invalid value for TransferMode.");
			J = mode;
			if (K && mode != 0) await hE(mode == 1 ? "TYPE A" : "TYPE I").ConfigureAwait(false);
		}

		/// <summary>Turns compressed transfers (MODE Z) on or off.</summary>
		private async Task hKBody(bool value) {
			dmo = value;
			if (K) await hE(value ? "MODE Z" : "MODE S").ConfigureAwait(false);
		}

		/// <summary>Sets the compression level of MODE Z transfers.</summary>
		private Task hlBody(int level) {
			dmp = level;
			return Task.FromResult(0);
		}

		/// <summary>Sets how long (seconds) an upload of a growing file waits for more data.</summary>
		private Task hFBody(int seconds) {
			Y.i(seconds);
			return Task.FromResult(0);
		}

		private async Task InterruptBody() {
			await OP().ConfigureAwait(false);
			await Y.d(false, true).ConfigureAwait(false);
		}

		private async Task DtBody() {
			await Y.d(false, true).ConfigureAwait(false);
			await base.U().ConfigureAwait(false);
			K = false;
			remotePath = "";
			Initialize();
		}
	}
}
