/*
 * Sends AS3 messages and fetches their receipts over a file-transfer session held in `transport`,
 * building on the AS2 sender engine. IG writes the header text `aT` and then the message bytes
 * from `Lb()` into a temp file, then hands that file and the remote name to the session. Id
 * downloads a remote file into a temp file, reads it back into memory and passes the bytes to
 * `YW`. Most other public members forward directly to `transport`. Events go to `owner` only when
 * one was given. Reset (`U()`) replaces the session, so session settings made before a reset are
 * lost.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;

using nsoftware.IPWorksEDI;

namespace alviVia {
	internal sealed class AsyncAs3SenderEngine: AsyncAs2SenderEngine, oK, ae {
		/// <summary>
		/// Stays null while the base constructor runs, which is why `cv`, `O`, `ye`, `B` and `yl`
		/// check it before use. `U()` replaces it with a new instance.
		/// </summary>
		private AsyncFtpSession transport;
		/// <summary>
		/// Set only when the constructor's owner argument is a `Jdi`; otherwise every `Fire*`
		/// forward below does nothing.
		/// </summary>
		private Jdi owner;
		/// <summary>
		/// When true, `S` skips the session's logoff call; `U()` clears it.
		/// </summary>
		private bool skipLogoff;
		/// <summary>
		/// Turns on size lookup and the start, transfer and end events during IG's copy loop.
		/// </summary>
		private bool calculatePercentDone;
		/// <summary>
		/// Chooses whether IG connects before writing the temp file (false) or after writing it
		/// (true); either way, only when the session is not already connected.
		/// </summary>
		private bool logonAfterProcessing;
		
		/// <summary>
		/// Any exception while configuring the new session is swallowed, so construction always
		/// succeeds. On success, the engine's timeout `d` is pushed into the session through `cv`.
		/// </summary>
		public AsyncAs3SenderEngine(object owner, object context):base(new JJM(), context) {
			D("1.0");
			this.transport = new AsyncFtpSession(this, context);
			try {
				Jor.B(this.transport.ha(2));
				this.transport.bc(3);
				cv(((Md) this).d);
			}
			catch (System.Exception) {}
			if (owner is Jdi) {
				this.owner = (Jdi) owner;
			}
		}
		
		/// <summary>
		/// Dispatches on the setting name: when `mx()` is true the current value is returned,
		/// otherwise the value is stored and "" is returned. Unknown names are passed to the
		/// session, and the two log names go to the base engine.
		/// </summary>
		protected internal override async Task<string> U(Jqu setting) {
			if (setting.mQ("LogFilename")) {
				if (setting.mx()) {
					return this.wp();
				}
				YI(setting.mJ());
			}
			else if (setting.mQ("CalculateProcessingPercentDone")) {
				if (setting.mx()) {
					return calculatePercentDone.ToString();
				}
				calculatePercentDone = setting.mh();
			}
			else if (setting.mQ("LogonAfterProcessing")) {
				if (setting.mx()) {
					return logonAfterProcessing ? "True" : "False";
				}
				logonAfterProcessing = setting.mh();
			}
			else if (setting.mQ("Timeout")) {
				if (setting.mx()) {
					return ((Md) transport).k().ToString();
				}
				transport.cv(setting.mZ());
			}
			else if (setting.mQ("MaskSensitive")) {
				if (setting.mx()) {
					return transport.Fr().ToString();
				}
				transport.QN(setting.mh());
			}
			else if (setting.mQ("LogOptions")) {
				return await this.BaseConfig(setting);
			}
			else if (setting.mQ("LogDebug")) {
				return await this.BaseConfig(setting);
			}
			else {
				return await transport.U(setting);
			}
			return "";
		}
		
		/// <summary>
		/// Sets the three header-name fields before calling `base.Ip`, so whatever `base.Ip` does
		/// with them sees the AS3 names.
		/// </summary>
		protected internal override void Ip() {
			this.Z = "AS3-From";
			this.aM = "AS3-To";
			this.aa = "AS3-Version";
			base.Ip();
		}
		
		/// <summary>
		/// Connects only if the session reports it is not connected, then receives `remoteFile`
		/// into a temp path ending in ".as3-mdn" and loads it into memory.
		/// </summary>
		public async Task Id(string remoteFile) {
			if (remoteFile.Equals("")) {
				throw new Jqo(901, "You must specify a filename.");
			}
			this.transport.hd(remoteFile);
			if (!this.transport.Ay()) {
				await this.transport.EW();
			}
			if (!this.hax.j()) {
				if (!this.hax.S()) {
					this.hax.cE();
				}
			}
			else {
				this.hax.E();
			}
			string tempFile = this.hax.n(".as3-mdn");
			this.transport.QO(tempFile);
			await this.transport.X();
			byte[] data = null;
			Jaw reader = null;
			try {
				Jox file = new Jox(tempFile);
				reader = new Jaw(file);
				// The buffer is sized from the file length cast to int and filled by one `k` call
				// over the whole length.
				data = new byte[(int) file.S()];
				await reader.k(data, 0, data.Length);
				// The temp file is deleted unless `hax.S()` is true, the same rule IG applies to
				// its own temp file.
				if (!this.hax.S()) {
					new Jox(tempFile).M();
				}
			}
			catch (System.IO.IOException) {
				throw new Jqo(902, "Could not read temporary file.");
			}
			finally {
				if (reader != null) {
					try {
						reader.QN();
					}
					catch (System.IO.IOException) {
					}
				}
			}
			this.YW(new JBu("", data, false));
		}
		
		/// <summary>
		/// An empty remote name fails with 903 before any work. Any `Jqo` raised inside is logged
		/// and rethrown.
		/// </summary>
		public async Task IG(string remoteFile) {
			if (remoteFile.Equals("")) {
				throw new Jqo(903, "You must specify the remote filename.");
			}
			JaJ source = null;
			try {
				source = await this.Lb();
				while (!this.aT.EndsWith("\r\n\r\n", System.StringComparison.Ordinal)) this.aT = this.aT + "\r\n";
				// -1 means the size is unknown, so every reported percent stays -1. Size errors
				// also fall back to -1 instead of failing the send.
				long total = -1L;
				if (this.calculatePercentDone) {
					try {
						// The size is taken from the file named by `P.B()` when `P.V()` is null
						// and that name is non-empty; otherwise it comes from `source.Qe()`.
						if (((AsyncAs2SenderEngine) this).P.V() == null && ((AsyncAs2SenderEngine) this).P.B() != null && ((AsyncAs2SenderEngine) this).P.B().Length > 0) {
							total = new Jox(((AsyncAs2SenderEngine) this).P.B()).S();
						}
						else {
							total = source.Qe();
						}
					}
					catch (System.IO.IOException) {
						total = -1L;
					}
				}
				if (!this.transport.Ay() && !this.logonAfterProcessing) {
					await this.j();
				}
				string tempFile = this.hax.n(".as3");
				try {
					Jad writer = new Jad(tempFile);
					writer.Wr(JqY.Ux(this.aT));
					// The message is copied in chunks of up to 64 KiB.
					byte[] buffer = new byte[65536];
					long transferred = 0L;
					if (this.calculatePercentDone) this.FireStartTransfer(0);
					int count;
					while ((count = await source.k(buffer, 0, buffer.Length)) > 0) {
						if (this.calculatePercentDone) {
							transferred = transferred + count;
							int percent = -1;
							if (total > 0L) {
								// The percent is computed in long arithmetic before the cast. For
								// example, 65536 of 200000 bytes gives 6553600 / 200000 = 32. The
								// value is capped at 100 in case the source yields more than
								// `total`.
								percent = (int) (transferred * 100L / total);
								if (percent > 100) percent = 100;
							}
							this.FireTransfer(0, transferred, percent, JqY.Ux("Processing Message"));
						}
						await writer.Al(buffer, 0, count);
					}
					writer.QN();
					if (this.calculatePercentDone) this.FireEndTransfer(0);
					if (this.s == null) {
						this.s = this.hbp.w();
					}
					// The source is closed and set to null here so the finally block does not
					// close it again.
					source.QN();
					source = null;
				}
				catch (System.IO.IOException) {
					throw new Jqo(904, "Could not write temporary file.");
				}
				if (!this.transport.Ay() && this.logonAfterProcessing) {
					await this.j();
				}
				// The session is given the temp file as its local file and `remoteFile` as the
				// target before `EO` is awaited.
				this.transport.QO(tempFile);
				this.transport.hd(remoteFile);
				await this.transport.EO();
				if (!this.hax.S()) {
					new Jox(tempFile).M();
				}
			}
			catch (Jqo ex) {
				// The error is appended to the text in `h`. It is also written to ".log" and
				// ".err" outputs when the matching flags `J` and `g` are set.
				this.h = this.h + "[AS3Sender] ERROR: " + ex.S() + "\r\n";
				if (this.n(AsyncAs2SenderEngine.J)) this.hax.M(".log", "\r\n\r\nFAILURE: " + ex.S());
				if (this.n(AsyncAs2SenderEngine.g)) this.hax.M(".err", "FAILURE: " + ex.S());
				throw ex;
			}
			finally {
				if (source != null) {
					try {
						source.QN();
					}
					catch (System.IO.IOException) {
					}
				}
			}
		}
		
		public void Ir(string value) {
			this.D(value);
		}
		
		public string k() {
			return base.L();
		}
		
		public void Ix(string value) {
			this.B(value);
		}
		
		public void If(string value) {
			this.Y(value);
		}
		
		public async Task IJ(string path) {
			await this.transport.hQ(path);
		}
		
		public async Task Ip(string path) {
			await this.transport.hQ(path);
		}
		
		public async Task<long> Ih(string remoteFile) {
			this.transport.hd(remoteFile);
			return await this.transport.EB();
		}
		
		public async Task<string> IZ(string remoteFile) {
			this.transport.hd(remoteFile);
			return await this.transport.Ei();
		}
		
		/// <summary>
		/// Like every `Fire*` method below, this forwards to `owner` only when one was set.
		/// </summary>
		public void FireConnectionStatus(string connectionEvent, int statusCode, string description) {
			if (this.owner != null) {
				this.owner.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}
		
		public override void FireError(int errorCode, string description) {
			if (this.owner != null) {
				this.owner.FireError(errorCode, description);
			}
		}
		
		public string D() {
			return ((Sz) this.transport).S();
		}
		
		public async Task<string> V() {
			return await this.transport.EU();
		}
		
		public async Task ys(string path) {
			await this.transport.hU(path);
		}
		
		public async Task yc(string path) {
			await this.transport.z(path);
		}
		
		public string P() {
			return base.j();
		}
		
		public string a() {
			return base.w();
		}
		
		/// <summary>
		/// Rebuilds the engine after the base reset. Unlike the constructor, it awaits `ha(2)`
		/// directly; errors are still swallowed, and the timeout is pushed into the new session.
		/// </summary>
		public override async Task U() {
			await this.BaseReset();
			this.D("1.0");
			this.skipLogoff = false;
			this.transport = new AsyncFtpSession(this, this.biz);
			try {
				await this.transport.ha(2);
				this.transport.bc(3);
				this.cv(((Md) this).d);
			}
			catch (System.Exception) {
			}
		}
		
		/// <summary>
		/// Logs off unless `skipLogoff` is set.
		/// </summary>
		public async Task S() {
			if (!this.skipLogoff) {
				await this.transport.g();
			}
		}
		
		public async Task yb(string command) {
			await this.transport.ci(command);
		}
		
		public async Task yA(string remoteFile) {
			this.transport.hd(remoteFile);
			await this.transport.L();
		}
		
		public async Task yW(string remoteFile) {
			this.transport.hd(remoteFile);
			await this.transport.n();
		}
		
		public async Task j() {
			await this.transport.EW();
		}
		
		public async Task i() {
			await this.transport.q();
		}
		
		public async Task n() {
			await this.transport.bU();
		}
		
		public async Task M() {
			await this.transport.bv();
		}
		
		public bool L() {
			return this.transport.Ay();
		}
		
		public async Task yQ(bool force) {
			await this.transport.r(force);
		}
		
		public string t() {
			return this.transport.EM();
		}
		
		public void yK(string value) {
			this.transport.hW(value);
		}
		
		public string w() {
			return this.transport.EV();
		}
		
		public void yI(string value) {
			this.transport.hG(value);
		}
		
		public override string AI() {
			return this.transport.AI();
		}
		
		public override void by(string value) {
			this.transport.by(value);
		}
		
		public int X() {
			return this.transport.tV();
		}
		
		public void yy(int value) {
			this.transport.Dz(value);
		}
		
		public int q() {
			return ((Md) this.transport).k();
		}
		
		/// <summary>
		/// Replaces the base behaviour: the timeout is stored only in the session, and it is
		/// ignored while the session is null.
		/// </summary>
		public override void cv(int timeout) {
			if (this.transport != null) {
				this.transport.cv(timeout);
			}
		}
		
		/// <summary>
		/// Applies the flag both to the base engine and, when present, to the session.
		/// </summary>
		public override void O(bool value) {
			base.O(value);
			if (this.transport != null) {
				this.transport.O(value);
			}
		}
		
		public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime) {
			if (this.owner != null) {
				this.owner.FireDirList(dirEntry, fileName, isDir, fileSize, fileTime);
			}
		}
		
		public void FireEndTransfer(int direction) {
			if (this.owner != null) {
				this.owner.FireEndTransfer(direction);
			}
		}
		
		public void FirePITrail(int direction, string message) {
			if (this.owner != null) {
				this.owner.FirePITrail(direction, message);
			}
		}
		
		public void FireStartTransfer(int direction) {
			if (this.owner != null) {
				this.owner.FireStartTransfer(direction);
			}
		}
		
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text) {
			if (this.owner != null) {
				this.owner.FireTransfer(direction, bytesTransferred, percentDone, text);
			}
		}
		
		public void FireSSLStatus(string message) {
			if (this.owner != null) {
				this.owner.FireSSLStatus(message);
			}
		}
		
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept) {
			if (this.owner != null) {
				this.owner.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
			}
		}
		
		/// <summary>
		/// Log entries are routed to the owner's `FireLog` instead of the base logger.
		/// </summary>
		public override void bc(string logType, byte[] logMessage) {
			if (this.owner != null) {
				this.owner.FireLog(logType, logMessage);
			}
		}
		
		public void ye(hP value) {
			if (this.transport != null) {
				this.transport.DK(value);
			}
		}
		
		/// <summary>
		/// Returns null when there is no session.
		/// </summary>
		public hP B() {
			return this.transport != null ? this.transport.tE() : null;
		}
		
		public void yl(bool value) {
			if (this.transport != null) {
				this.transport.hj(value);
			}
		}
		
		public bool Pk() {
			return this.transport.Ef();
		}
		
		public void yN(No value) {
			this.transport.bb(value);
		}
		
		public No PP() {
			return this.transport.bZ();
		}
		
		public void ym(No value) {
			this.transport.bA(value);
		}
		
		public No PG() {
			return this.transport.As();
		}
		
		public int Pf() {
			return this.transport.bp();
		}
		
		public void yT(int value) {
			this.transport.bc(value);
		}
		
		/// <summary>
		/// Give the overridden `U` methods a way to call the base implementations they replace.
		/// </summary>
		private Task<string> BaseConfig(Jqu setting) => base.U(setting);
		
		private Task BaseReset() => base.U();
	}
}
