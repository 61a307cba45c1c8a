using System.IO;

namespace alviVia {
	/// <summary>Removes ANSI escape sequences (CSI "ESC [ ... letter", OSC "ESC ] ... BEL" and two-byte escapes) from shell output (StripANSI); a sequence cut between two pieces is finished with the next.</summary>
	internal sealed class JCw {
		private int state;

		public byte[] t(byte[] data) {
			MemoryStream kept = new MemoryStream(data.Length);
			foreach (byte b in data) {
				switch (state) {
					case 0:
						if (b == 27) state = 1;
						else kept.WriteByte(b);
						break;
					case 1:
						state = b == '[' ? 2 : b == ']' ? 3 : 0;
						break;
					case 2:
						if (b >= 0x40 && b <= 0x7E) state = 0;
						break;
					case 3:
						if (b == 7) state = 0;
						else if (b == 27) state = 4;
						break;
					case 4:
						state = b == '\\' ? 0 : 3;
						break;
				}
			}
			return kept.ToArray();
		}
	}
}
