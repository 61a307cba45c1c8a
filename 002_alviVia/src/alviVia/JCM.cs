/*
 * Runs a remote command over an SSH session channel held in mbd, with terminal settings and I/O
 * redirection. Input queued before the channel exists is kept in mbg and later pumped by j(); a
 * file can also be streamed as input through L. Output and stderr packets for mbd are copied to
 * optional streams and then raised as events, and exit status or signal requests are recorded.
 * Named settings are read and written through U(Jqu), and U() clears all of this state before the
 * base reset runs.
 */
namespace alviVia {
	using System;
	using System.IO;
	using nsoftware.async;
	using nsoftware.IPWorksEDI;
	
	internal abstract partial class JCM : AsyncSshClient {
	
		/// <summary>
		/// Restores defaults: "\n" line ending, an 80x24 terminal, disconnect on channel close, and
		/// terminal modes holding only the zero terminator. It also closes the stdin, stdout and
		/// stderr streams, ignoring IOException so that one failed close does not stop the rest.
		/// </summary>
		private void ResetState()
		{

			p = "\n";
			b = "";
			mbd = null;
			mbe = new byte[1] {
				0
			};
			mbf = 0;
			R = "";
			G = false;
			l = 80;
			y = 24;
			mbi = false;
			B = true;
			a = null;
			if (mbg != null) {
				try {
					mbg.QN();
				}
				catch (IOException) {
				}

				mbg = null;
			}

			if (mbh != null) {
				try {
					mbh.QN();
				}
				catch (IOException) {
				}

				mbh = null;
			}

			if (e != null) {
				try {
					e.QN();
				}
				catch (IOException) {
				}

				e = null;
			}
		}

		public async System.Threading.Tasks.Task n(string command) {

			await H(command);
		}
		
		public string w() {

			return p;
		}

		public void S(string value) {

			p = value != null ? value : "";
		}

		public string n() {

			return mbc;
		}

		public void g(string value) {

			mbc = value;
		}

		/// <summary>
		/// Decodes mbe into "opcode=value" pairs until the zero opcode. For example, bytes for
		/// 128→9600 and 129→9600 give "128=9600,129=9600". The default {0} gives "".
		/// </summary>
		public string C() {

			var reader = new Kf(mbe);

			byte opcode = 0;
			JaP builder = new JaP();
			while ((opcode = reader.F()) != 0) {
				if (builder.B() > 0) {
					builder.mQ(",");
				}

				builder.mQ(opcode.ToString() + "=" + reader.YD());
			}

			return builder.V();
		}

		/// <summary>
		/// Inverse of C(): "128=9600,129=9600" writes two byte-plus-int entries and then the 0
		/// terminator. A pair whose opcode is 0 ends parsing early. Any entry that is not a number
		/// throws from byte.Parse or int.Parse.
		/// </summary>
		public void M(string value) {

			string[] pairs = JqY.F(value, ",", true);
			var writer = new Kf();

			for (int i = 0; i < pairs.Length; i++) {
				string[] pair = JqY.F(pairs[i], "=", true);
				byte opcode = byte.Parse(pair[0]);
				if (opcode == 0) {
					break;
				}

				writer.UC(opcode);
				writer.UA(int.Parse(pair[1]));
			}

			writer.US(0);
			mbe = writer.k();
		}

		public async System.Threading.Tasks.Task t(byte[] data) {

			await C(data);
		}
		
		public async System.Threading.Tasks.Task V(string text) {

			await C(JqY.KN(text, ((JY)this).j()));
		}
		
		/// <summary>
		/// With no open channel, the data is held in mbg instead of being sent, and j() flushes it
		/// once mbd exists.
		/// </summary>
		public async System.Threading.Tasks.Task C(byte[] data) {

			if (mbd != null) {
				await mbd.o(data, 0, data.Length);
			}
			else {
				mbg = new JaB(data);
			}
		}
		
		public async System.Threading.Tasks.Task j(byte[] buffer, int offset, int length) {

			await mbd.o(buffer, offset, length);
		}
		
		/// <summary>
		/// Copies the queued input to mbd in 16 KB chunks until the read returns 0. An IOException
		/// is rethrown as error 305.
		/// </summary>
		protected internal async System.Threading.Tasks.Task j() {

			if (mbg != null) {
				try {
					int count = 0;
					byte[] buffer = new byte[16384];
					while ((count = await mbg.k(buffer, 0, buffer.Length)) > 0) {
						await mbd.o(buffer, 0, count);
					}

					buffer = null;
				}
				catch (IOException ex) {
					throw new Jqo(ex, 305, "Could not send std in to executing command: " + Jqo.B(ex));
				}
			}
		}
		
		/// <summary>
		/// If there is no channel yet, or mbd.PD() is true, only the name is stored in d for later.
		/// Otherwise the file is sent at once.
		/// </summary>
		protected internal async System.Threading.Tasks.Task L(string fileName) {

			if (mbd == null || mbd.PD()) {
				d = fileName;
				return;
			}

			Jaw stream = null;
			bool cancelled = false;
			try {
				try {
					stream = new Jaw(fileName);
					int count = 0;
					long total = 0L;
					byte[] buffer = new byte[16384];
					OY("[StdInFile] Start sending \"" + fileName + "\".");
					while ((count = await stream.k(buffer, 0, buffer.Length)) > 0) {
						await mbd.o(buffer, 0, count);
						total += count;
						OY("[StdInFile] " + total.ToString() + " bytes sent for \"" + fileName + "\".");
						// A non-null biu stops the transfer after the current chunk, and the
						// "Finish" message is then not logged.
						if (biu != null) {
							OY("[StdInFile] " + biu.S());
							cancelled = true;
							break;
						}
					}

					if (!cancelled) {
						OY("[StdInFile] Finish sending \"" + fileName + "\".");
					}

					buffer = null;
				}
				catch (IOException ex) {
					throw new Jqo(305, "An I/O exception has occurred: " + Jqo.B(ex));
				}
			}
			finally {
				if (stream != null) {
					try {
						stream.QN();
					}
					catch (Exception) {
					}

					stream = null;
				}

				// d is cleared even after a failure or cancellation, so the same file is not sent
				// again.
				d = "";
			}
		}
		
		public override async System.Threading.Tasks.Task U() {

			ResetState();
			await base.U();
		}

		public async System.Threading.Tasks.Task Y(string command) {

			await n(command);
		}

		public override async System.Threading.Tasks.Task bQ(byte[] data) {

			await w(data, 0, data.Length);
		}
		
		public virtual async System.Threading.Tasks.Task w(byte[] buffer, int offset, int length) {

			if (mbd != null) {
				await mbd.o(buffer, offset, length);
			}
		}
		
		public override async System.Threading.Tasks.Task bv() {

			await cd();
		}

		/// <summary>
		/// For each known name, mx() selects a read, which returns the current value as a string.
		/// Otherwise the setting's value is applied and "" is returned. StdInFile can only be
		/// written, and names that are not matched go to the base class.
		/// </summary>
		protected internal override async System.Threading.Tasks.Task<string> U(Jqu setting) {

			if (setting.mQ("CommandEOL")) {
				if (setting.mx()) {
					return w();
				}

				S(setting.mJ());
				return "";
			}

			if (setting.mQ("TerminalModes")) {
				if (setting.mx()) {
					return C();
				}

				M(setting.mJ());
				return "";
			}

			if (setting.mQ("EncodedTerminalModes")) {
				if (setting.mx()) {
					return JqY.UQ(mbe);
				}

				mbe = JqY.Ux(setting.mJ());
				return "";
			}

			if (setting.mQ("TerminalWidth")) {
				if (setting.mx()) {
					return l.ToString();
				}

				l = setting.mZ();
				return "";
			}

			if (setting.mQ("TerminalHeight")) {
				if (setting.mx()) {
					return y.ToString();
				}

				y = setting.mZ();
				return "";
			}

			if (setting.mQ("TerminalUsePixel")) {
				if (setting.mx()) {
					return mbi.ToString();
				}

				mbi = setting.mh();
				return "";
			}

			if (setting.mQ("StdInFile") && !setting.mx()) {
				await L(setting.mJ());
				return "";
			}

			if (setting.mQ("DisconnectOnChannelClose")) {
				if (setting.mx()) {
					return B.ToString();
				}

				B = setting.mh();
				return "";
			}

			if (setting.mQ("UseTerminal")) {
				if (setting.mx()) {
					return mbb.ToString();
				}

				mbb = setting.mh();
				return "";
			}

			if (setting.mQ("TerminalType")) {
				if (setting.mx()) {
					return n();
				}

				g(setting.mp());
				return "";
			}

			return await base.U(setting);
		}

		protected internal override async System.Threading.Tasks.Task cA(JCt channel) {

			// Only the command's own channel counts. When B is false, the session stays connected
			// after the command channel closes.
			if (channel == mbd) {
				G = true;
				alviVia.Jq.r(biz);
				if (B) {
					await this.G();
				}
			}
		}
		
		protected internal override async System.Threading.Tasks.Task Q(JCt channel, Kf packet) {

			if (channel == mbd) {
				byte[] data = packet.YW();
				// If writing to the stdout stream fails, the error is reported and the stream is
				// dropped, so later packets skip it. The data is still raised through ne.
				if (mbh != null) {
					try {
						await mbh.Al(data, 0, data.Length);
					}
					catch (IOException ex) {
						FireError(304, "Could not write to StdOutStream: " + Jqo.B(ex));
						mbh = null;
					}
				}

				if (a != null) {
					data = a.t(data);
				}

				await ne(data);
				data = null;
			}
		}
		
		protected internal override async System.Threading.Tasks.Task Qs(JCt channel, Kf packet) {

			if (channel == mbd) {
				int dataType = packet.YD();
				// Type 1 is the SSH stderr data type. Any other type is reported as error 304, and
				// its data is discarded.
				if (dataType == 1) {
					byte[] data = packet.YW();
					if (e != null) {
						try {
							await e.Al(data, 0, data.Length);
						}
						catch (IOException ex) {
							FireError(304, "Could not write to StdErrStream: " + Jqo.B(ex));
							e = null;
						}
					}

					if (a != null) {
						data = a.t(data);
					}

					z(data);
					data = null;
				}
				else {
					FireError(304, "Unexpected channel extended data type: " + dataType.ToString() + ".");
				}
			}
		}

		 protected internal override void Q(JCt channel, string requestType, Kf packet, bool[] reply) {

			if (channel == mbd) {
				if (requestType.Equals("exit-status")) {
					mbf = packet.YD();
				}
				else {
					// The fields are read in the SSH exit-signal order: signal name, core-dumped
					// flag, error message (kept in R), then language tag.
					if (requestType.Equals("exit-signal")) {
						packet.Yo();
						packet.n();
						R = packet.UQ("UTF-8");
						packet.Yo();
					}
					else if (Ji() && requestType.Equals("keepalive@openssh.com")) {
						reply[0] = false;
						return;
					}
				}
			}

			reply[0] = true;
		}

		static JCM() {

			// mba is built from k through the same Ux conversion that is used for
			// EncodedTerminalModes.
			k = "\0";
			mba = JqY.Ux(k);
		}
	}
}
