/*
 * Splits byte input on CR or LF into lines and runs them through a state machine for yEnc-style
 * =ybegin, optional =ypart, data and =yend lines, repeating for each part. Data lines go to k with
 * a per-part and a whole-input accumulator, and fgc decides the final crc32 step.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace alviVia {
	/* @sealed */ internal sealed partial class uB : Md {
		#region Methods
		public async Task i() {
			// State 1 expects =ybegin, 2 expects =ypart, and 3 expects data or =yend. totalCrc
			// stays null when fgc is 0, which returns before using it.
			byte[] buffer = new byte[4096]; int state = 1, ch; string lastLine = null; int length = 0;
			Yq partCrc = new Yq(), totalCrc = fgc == 0 ? null : new Yq();
			while (true) {
				try {
					ch = v.Ql();
					OB();
				}
				catch (IOException ex){
					throw new Jqo(ex);
				}
				// An unterminated last line still becomes lastLine.
				if (ch == -1) { if (length > 0) lastLine = JqY.UC(buffer, 0, length); break; }
				else if (ch != 13 && ch != 10) { buffer[length++] = (byte)ch; continue; }
				else {
					if (length == 0) {
						continue;
					}
					else {
						string line = JqY.UC(buffer, 0, length);
						switch(state) {
							case 1: /* ybegin line */
								g(line, "=ybegin ");
								int nameIndex = line.IndexOf(" name=", StringComparison.Ordinal);
								ffm = nameIndex == -1 ? "" : JqY.KW(line, nameIndex + 6);
								state = line.IndexOf(" part=", StringComparison.Ordinal) != -1 ? 2 : 3;
							break;
							case 2: /* ypart line */
								g(line, "=ypart ");
								state = 3;
							break;
							case 3: /* yend line */
								if (line.StartsWith("=yend ", StringComparison.Ordinal)) {
									if (line.IndexOf(" part=", StringComparison.Ordinal) != -1) V(line, " pcrc32=", partCrc);
									partCrc = new Yq();
									lastLine = line; state = 1;
									break;
								}
								else {
									await k(buffer, length, partCrc, totalCrc); /* data */
									break;
								}
						}
						length = 0;
					}
				}
			}
			// With fgc 1, the total check is skipped when B throws on lastLine. Any value other
			// than 0 and 1 always reaches V.
			switch (fgc) {
				case 0:
					return;
				case 1:
					try {
						B(lastLine, " crc32="); }
					catch (Exception) {
						return;
					}
					break;
			}
			V(lastLine, " crc32=", totalCrc);
		}
		#endregion
	}
}
