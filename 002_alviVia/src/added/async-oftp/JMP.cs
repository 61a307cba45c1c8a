namespace alviVia {
	/// <summary>
	/// An OFTP start session command (SSID, 'X') of the async engine (twin of the sync
	/// StartSession): protocol level, SSID code and password, exchange buffer size, send/receive
	/// capability, compression, restart and special logic flags, credit, OFTP 2 secure
	/// authentication and user data; written (n) and read (j).
	/// </summary>
	internal sealed class JMP {
		private string code;
		private string password;
		private string userData;
		private string restart;
		private string compression;
		private string specialLogic;
		private string sendReceive;
		private string secureAuthentication;
		private int level;
		private int bufferSize;
		private int credit;
		private byte[] terminator;

		public JMP() {
			Reset();
		}

		private void Reset() {
			code = "";
			password = "";
			userData = "";
			restart = "Y";
			compression = "N";
			specialLogic = "N";
			sendReceive = "B";
			secureAuthentication = "N";
			level = 1;
			bufferSize = 2048;
			credit = 99;
			terminator = JY.J;
		}

		public string D() { return code; }
		public void k(string value) { code = value; }
		public string o() { return password; }
		public void g(string value) { password = value; }
		public int E() { return bufferSize; }
		public void C(int value) { bufferSize = value; }
		public int a() { return credit; }
		public void o(int value) { credit = value; }
		public bool n() { return JqY.KQ(secureAuthentication, "Y"); }
		public void i(bool value) { secureAuthentication = value ? "Y" : "N"; }

		/// <summary>The send/receive capability: 0 both (B), 1 send only (S), 2 receive only (R).</summary>
		public int j() {
			if (JqY.KQ(sendReceive, "S")) return 1;
			if (JqY.KQ(sendReceive, "R")) return 2;
			return 0;
		}

		public void q(int value) {
			sendReceive = value == 1 ? "S" : value == 2 ? "R" : "B";
		}

		/// <summary>The protocol version: 0 (OFTP 1.2), 1 (1.3), 2 (1.4) or 3 (2.0), from the level 1, 2, 4 or 5.</summary>
		public int L() {
			switch (level) {
				case 1: return 0;
				case 2: return 1;
				case 4: return 2;
				default: return 3;
			}
		}

		public void S(int value) {
			switch (value) {
				case 0: level = 1; break;
				case 1: level = 2; break;
				case 2: level = 4; break;
				default: level = 5; break;
			}
		}

		/// <summary>Whether this side can receive files (capability B or R).</summary>
		public bool H() {
			return JqY.KQ(sendReceive, "B") || JqY.KQ(sendReceive, "R");
		}

		private bool SecureAuthentication() {
			return level >= 5 && n();
		}

		/// <summary>Reads the command from data at offset (its command byte).</summary>
		public void j(byte[] data, int offset) {
			Reset();
			level = int.Parse(JqY.UC(data, offset + 1, 1));
			code = JqY.UC(data, offset + 2, 25).Trim();
			password = JqY.UC(data, offset + 27, 8).Trim();
			bufferSize = int.Parse(JqY.UC(data, offset + 35, 5));
			sendReceive = JqY.UC(data, offset + 40, 1).Trim();
			compression = JqY.UC(data, offset + 41, 1).Trim();
			restart = JqY.UC(data, offset + 42, 1).Trim();
			specialLogic = JqY.UC(data, offset + 43, 1).Trim();
			credit = int.Parse(JqY.UC(data, offset + 44, 3));
			if (level >= 5) secureAuthentication = JqY.UC(data, offset + 47, 1).Trim();
			userData = JqY.UC(data, offset + 52, 8).Trim();
			terminator = JqY.S(data, offset + 60, 1);
		}

		/// <summary>Writes the command to packet.</summary>
		public void n(JBr packet) {
			packet.L("X");
			packet.L("" + level);
			packet.Y(code, 25, "Remote SSID code");
			packet.Y(password, 8, "Remote Password");
			packet.D(bufferSize, 5, "Data Exchange Buffer Size");
			packet.Y(sendReceive, 1, "Send/Receive Capabilities");
			packet.L(compression);
			packet.L(restart);
			packet.L(specialLogic);
			packet.D(credit, 3, "Credit");
			if (level < 5) {
				packet.Y("", 5, "Reserved");
			} else {
				packet.L(SecureAuthentication() ? "Y" : "N");
				packet.Y("", 4, "Reserved");
			}
			packet.Y(userData, 8, "User Data");
			packet.w(terminator);
		}
	}
}
