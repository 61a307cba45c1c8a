/*
 * Extends the AS2 receiver engine so that messages arrive and replies leave through an
 * AsyncFtpSession held in v, with AS3 header names in place of the AS2 ones. A receive call gives
 * the session a remote request name and a fresh ".as3" temp path, awaits it, then passes the
 * session's stream through oE(). A reply call writes a ".as3-mdn" file from gvr's parts and hands
 * that file, with the remote name, to the same session. Most other members pass straight through
 * to v. Each Fire method forwards to eventTarget only when a JdL target was supplied.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using nsoftware.IPWorksEDI;
namespace alviVia
{
	internal sealed class AsyncAs3ReceiverEngine : AsyncAs2ReceiverEngine, oK, ae {
		internal AsyncFtpSession v = null;
		/// <summary>
		/// Only read in D. When true, D returns without calling the session.
		/// </summary>
		private bool suppressDisconnect = false;
		/// <summary>
		/// Set true only in i(), when gvq.j() is false. yA clears it and yb reports it.
		/// </summary>
		private bool createdTempDirectory = false;
		/// <summary>
		/// Stays null unless a JdL is passed to the constructor or to IO. While it is null, every
		/// Fire method and bc do nothing.
		/// </summary>
		private JdL eventTarget = null; 
		public AsyncAs3ReceiverEngine(object target, object context)
			: base(new JJM(), context)
		{
			// The base is built with a new JJM rather than this target, so only a JdL target
			// receives these events.
			if (target is JdL) {
				eventTarget = (JdL) target;
			}

			
			this.v = new AsyncFtpSession(this, context);
			// A Jqo thrown while setting up the session is swallowed, so construction still
			// completes.
			try {
				this.v.hj(true);
				Jor.B(this.v.ha(2));
			}
			catch (Jqo) { }
		
			// These replace the header names the base engine would otherwise use.
			OW = "AS3-From";
			OE = "AS3-To";
			OO = "AS3-Version";
		}
		public override void IO(object target) {
			if (target is JdL) {
				eventTarget = (JdL) target;
			}

			base.IO(target);
		}
		protected internal override bool yb() {
			return createdTempDirectory;
		}
		public override void Iv(string value) {
			this.v.bK(value);
		}
		public override string Ir() { return this.v.AQ(); }

		public void n(string value) {
			gvp = value;
		}

		public async Task i(string requestFile) {
			// An empty name is rejected with code 1001 before the session is touched.
			if (requestFile.Equals("")) {
				throw new Jqo(1001, "You must set the request filename first.");
			}

			this.v.hd(requestFile);

			// When gvq.j() is false, E and cE run and the flag is set, so yb reports true until yA
			// clears it.
			if (!this.gvq.j()) {
				this.gvq.E();
				this.gvq.cE();
				this.createdTempDirectory = true;
			}

			// Each receive gets its own temp path ending in ".as3", which the session is given
			// before X() is awaited.
			string tempFile = this.gvq.n(".as3");
			this.v.QO(tempFile);
			await this.v.X();

			try {
				// Both guz and gur come from separate calls to ((Sz)v).g(). l is cleared only
				// after oE() completes, and an IOException from this block surfaces as code 305.
				this.guz = ((Sz) this.v).g();
				this.gur = new Jaw(((Sz) this.v).g());
				await this.oE();
				this.l.Clear();
			}
			catch (IOException) {
				throw new Jqo(305, "Could not read file.");
			}
			finally {
				// gur is closed and nulled on every exit. A failure to close throws 304, which
				// replaces any exception already leaving the try block.
				if (this.gur != null) {
					try { this.gur.QN(); this.gur = null; }
					catch (Exception) { throw new Jqo(304, "Request file stream failed to close."); }
				}
			}
		}
		public override async Task yA() {
			await base.yA();
			this.createdTempDirectory = false;
		}
	
		public async Task E(string remoteFile) {
			if (remoteFile.Equals("")) {
				throw new Jqo(903, "You must specify a remote file.");
			}

			// The directory setup runs only when neither gvq.S() nor gvq.j() is true.
			if (!this.gvq.S() && !this.gvq.j()) {
				this.gvq.E();
				this.gvq.cE();
			}

			// ot() runs before the reply file is written, so the parts of gvr read below are taken
			// after it.
			this.ot();

			string mdnFile = "";
			Jad mdnWriter = null;

			try {
				// The file holds the bytes of gvr.o() converted by JqY.Ux, then JY.bin, then the
				// raw bytes of gvr.B(), in that order.
				mdnFile = this.gvq.n(".as3-mdn");

				mdnWriter = new Jad(mdnFile);

				byte[] data = JqY.Ux(this.gvr.o());
				await mdnWriter.Al(data, 0, data.Length);

				await mdnWriter.Al(JY.bin, 0, JY.bin.Length);

				data = this.gvr.B();
				await mdnWriter.Al(data, 0, data.Length);

				data = null;
			}
			catch (IOException) { throw new Jqo(304, "Could not write file."); }
			finally {
				// Errors while closing are ignored, so only a write failure reports code 304.
				try { if (mdnWriter != null) { mdnWriter.QN(); } }
				catch (IOException) { }
			}

			// These checks run after the file has been written. If either one throws, the deletion
			// at the end of this method is not reached.
			if (this.YL() == null || this.YL().Equals("")) {
				throw new Jqo(1002, "A response was not requested or MDNTo was not specified.");
			}
			// v.Ay() is the same test that k() exposes.
			if (!this.v.Ay()) {
				throw new Jqo(0, "You must connect before.");
			}
			this.v.QO(mdnFile);

			this.v.hd(remoteFile);
			await this.v.EO();

			// The reply file is kept only when gvq.S() is true.
			if (!this.gvq.S()) {
				new Jox(mdnFile).M();
			}
		}
		public string t() { return base.F(); }
		public string i() { return base.t(); }
		public void S(string value) { base.i(value); }

		public void FireConnectionStatus(string connectionEvent, int statusCode, string description)
		{
			if (eventTarget != null) {
				eventTarget.FireConnectionStatus(connectionEvent, statusCode, description);
			}
		}
		public override void FireError(int errorCode, string description)
		{
			if (eventTarget != null) {
				eventTarget.FireError(errorCode, description);
			}
		}
		public string B() {
			return o();
		}

		public async Task j(string path) {
			await this.v.hQ(path);
		}
		public async Task<long> a(string remoteFile) {
			// The remote name is stored on the session first, and the awaited call then acts on
			// that stored name.
			this.v.hd(remoteFile);
			return await this.v.EB();
		}
		public async Task<string> F(string remoteFile) {
			this.v.hd(remoteFile);
			return await this.v.Ei();
		}
		public string F() { return ((Sz) this.v).S(); }
		public async Task<string> H() {
			return await this.v.EU();
		}

		public async Task M(string path) {
			await this.v.hU(path);
		}

		public async Task z(string path) {
			await this.v.z(path);
		}

		public string V() { return base.V(); }

		/// <summary>
		/// Resetting replaces the transport object, so settings applied to the old AsyncFtpSession through the
		/// setters below are lost and the header names are set again.
		/// </summary>
		public override async Task Ix() {
			// The base reset runs before the session is rebuilt, so the new session is built with
			// biz as it stands after that reset.
			await base.Ix();
			this.v = new AsyncFtpSession(this, biz);
			try {
				this.v.hj(true);
				await this.v.ha(2);
			}
			catch (Jqo) { }

			this.OW = "AS3-From";
			this.OE = "AS3-To";
			this.OO = "AS3-Version";
		}

		public async Task D() {
			if (!this.suppressDisconnect) { await this.v.g(); }
		} 

		public async Task cn(string path) {
			await this.v.ci(path);
		}

		public async Task ci(string remoteFile) {
			this.v.hd(remoteFile);
			await this.v.L();
		}

		public async Task cE(string remoteFile) {
			this.v.hd(remoteFile);
			await this.v.n();
		}

		public async Task M() {
			await this.v.EW();
		}

		public async Task S() {
			await this.v.q();
		}

		/// <summary>
		/// Each name has a read path when mx() is true and a write path otherwise, and writes
		/// return "". For example, reading "Timeout" returns ((Md)v).k() as text, and writing it
		/// passes mZ() to v.cv, the same path cz uses.
		/// </summary>
		protected internal override async Task<string> U(Jqu setting) {
			string result;

			if (setting.mQ("SignatureType")) {
				if (setting.mx()) { result = this.oY(); }
				else { result = ""; }
			}
			else if (setting.mQ("EncryptionType")) {
				// The cast selects the base engine's M, because this class's own parameterless M()
				// awaits v.EW instead.
				if (setting.mx()) { result = ((AsyncAs2ReceiverEngine) this).M(); }
				else { result = ""; }
			}
			else if (setting.mQ("UseIPv6")) {
				if (setting.mx()) { result = this.v.FH().ToString() ?? ""; }
				else { this.v.QI(setting.mh()); result = ""; }
			}
			else if (setting.mQ("LogFilename")) {
				if (setting.mx()) { result = this.ox(); }
				else { this.xW(setting.mJ()); result = ""; }
			}
			else if (setting.mQ("Timeout")) {
				if (setting.mx()) { result = ((Md) this.v).k().ToString() ?? ""; }
				else { this.v.cv(setting.mZ()); result = ""; }
			}
			else if (setting.mQ("MaskSensitive")) {
				if (setting.mx()) { result = this.v.Fr().ToString() ?? ""; }
				else { this.v.QN(setting.mh()); result = ""; }
			}
			else if(setting.mQ("LogOptions")) {
				// The log and require settings go to the base engine, not to the session.
				result = await base.U(setting);
			}
			else if (setting.mQ("LogDebug")) {
				result = await base.U(setting);
			}
			else if (setting.mQ("RequireEncrypt")) {
				result = await base.U(setting);
			}
			else if (setting.mQ("RequireSign")) {
				result = await base.U(setting);
			}
			else {
				// Any name not matched above is handled by the session's own U.
				result = await this.v.U(setting);
			}
	
			return result;
		}

		public async Task a() {
			await this.v.bU();
		}

		internal override async Task cd() {
			await this.v.cd();
		}

		public bool k() { return this.v.Ay(); }

		public async Task cS(bool force) {
			await this.v.r(force);
		}

		public string w() {
			return this.v.EM();
		}
		public void cj(string value) {
			this.v.hW(value);
		}
		public string j() {
			return this.v.EV();
		}
		public void ca(string value) {
			this.v.hG(value);
		}
		public string u() {
			return this.v.AI();
		}
		public void cF(string value) {
			this.v.by(value);
		}
		public int z() {
			return this.v.tV();
		}
		public void cM(int value) {
			this.v.Dz(value);
		}
		public int it() {
			// Returns the same value that a read of the "Timeout" setting returns as text.
			return ((Md) this.v).k();
		}
		public void cz(int value) {
			this.v.cv(value);
		}

		 public void FireDirList(string dirEntry, string fileName, bool isDir, long fileSize, string fileTime)
		 {
			if (eventTarget != null) {
				eventTarget.FireDirList(dirEntry, fileName, isDir, fileSize, fileTime);
			}
		}
		public void FireEndTransfer(int direction)
		{
			if (eventTarget != null) {
				eventTarget.FireEndTransfer(direction);
			}

		}
		public override void bc(string logType, byte[] logMessage)
		{
			if (eventTarget != null) {
				eventTarget.FireLog(logType, logMessage);
			}

		}
		public void FirePITrail(int direction, string message)
		{
			if (eventTarget != null) {
				eventTarget.FirePITrail(direction, message);
			}

		}
		public void FireStartTransfer(int direction)
		{
			if (eventTarget != null) {
				eventTarget.FireStartTransfer(direction);
			}
		}
		public void FireTransfer(int direction, long bytesTransferred, int percentDone, byte[] text)
		{
			if (eventTarget != null) {
				eventTarget.FireTransfer(direction, bytesTransferred, percentDone, text);
			}
		}
		
		public void FireSSLStatus(string message)
		{
			if (eventTarget != null) {
				eventTarget.FireSSLStatus(message);
			}
		}
		public void FireSSLServerAuthentication(byte[] certEncoded, string certSubject, string certIssuer, string status, bool[] accept)
		{
			if (eventTarget != null) {
				eventTarget.FireSSLServerAuthentication(certEncoded, certSubject, certIssuer, status, accept);
			}
		}
		
		public void hv(hP value) {
			// The setters check v for null, but the paired getters call it directly.
			if (this.v != null) { this.v.DK(value); }
		} public hP ii() { return this.v.tE(); }

		public void hc(bool value) {
			if (this.v != null) { this.v.hj(value); }
		} public bool iB() { return this.v.Ef(); }

		public void hh(No value) {
			this.v.bb(value);
		} public No ic() { return this.v.bZ(); }

		public void hn(No value) {
			this.v.bA(value);
		} public No iV() { return this.v.Ab(); }

		public int iF() {
			return this.v.bp();
		} public void hb(int value) { this.v.bc(value); }
	}
}
