namespace alviVia {
	/// <summary>
	/// An OFTP end session command (ESID, 'F') of the async engine (twin of the sync EndSession):
	/// the reason code and, for OFTP 2, its text.
	/// </summary>
	internal sealed class JMJ {
		private int reasonCode;
		private string reasonText;

		public JMJ() {
			M();
		}

		/// <summary>Clears the reason.</summary>
		public void M() {
			reasonCode = 0;
			reasonText = "";
		}

		public void k(int value) { reasonCode = value; }
		public void P(string value) { reasonText = value; }

		/// <summary>Writes the command to packet.</summary>
		public void a(JBr packet, int version) {
			string code = reasonCode == 0 ? "00" : JMg.M(reasonCode);
			packet.L("F");
			packet.L(code);
			if (version == 3) {
				byte[] text = JqY.Up(reasonCode == 0 ? "" : JMg.k(reasonCode, reasonText));
				packet.D(text.Length, 3, "ESID reason");
				packet.w(text);
			}
			if (version != 0) packet.w(JY.J);
		}
	}
}
