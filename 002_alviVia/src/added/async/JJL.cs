using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace alviVia {
	/// <summary>
	/// The input of the async Cargo engine (JJx; twin of the sync Bwh): the buffered reader wJ that
	/// also counts line, offset and position of what is consumed, holds the Cargo-IMP limits (69
	/// characters a line, '\r' aside, and 3500 a message: error 1003), and can go back to a mark:
	/// o() marks, Id(true) returns to the latest mark, Id(false) drops it. u(count) peeks, IG(count)
	/// consumes, X() skips white space.
	/// </summary>
	internal sealed class JJL : wJ {
		private const int MaxLineLength = 69;
		private const int MaxMessageLength = 3500;

		private int line = 0;
		private int offset = 0;
		private int position = 0;
		// The bytes consumed since the first open mark, and for each mark: line, offset, position and
		// how many of those bytes came before it.
		private readonly MemoryStream consumed = new MemoryStream();
		private readonly List<int> marks = new List<int>();

		public override void Qy() {
			base.Qy();
			line = 0;
			offset = 0;
			position = 0;
			consumed.SetLength(0);
			marks.Clear();
		}

		/// <summary>The line of the next character (0 for the first).</summary>
		public int P() {
			return line;
		}

		/// <summary>The offset of the next character in its line.</summary>
		public int u() {
			return offset;
		}

		/// <summary>The position of the next character in the message.</summary>
		public int n() {
			return position;
		}

		/// <summary>Marks the place the next Id(true) returns to.</summary>
		public void o() {
			marks.Add(line);
			marks.Add(offset);
			marks.Add(position);
			marks.Add((int)consumed.Length);
		}

		/// <summary>Drops the latest mark; with restore, what was consumed since is read again.</summary>
		public void Id(bool restore) {
			int last = marks.Count - 4;
			if (restore) {
				line = marks[last];
				offset = marks[last + 1];
				position = marks[last + 2];
				int start = marks[last + 3];
				byte[] all = consumed.ToArray();
				byte[] replay = new byte[all.Length - start];
				System.Array.Copy(all, start, replay, 0, replay.Length);
				if (replay.Length > 0) H(replay);
				consumed.SetLength(start);
			}
			marks.RemoveRange(last, 4);
			if (marks.Count == 0) consumed.SetLength(0);
		}

		/// <summary>Consumes white space (it counts toward the limits).</summary>
		public async Task X() {
			byte[] one = new byte[1];
			while (await k(one, 0, 1) > 0) {
				char ch = (char)one[0];
				if (ch != ' ' && ch != '\t' && ch != '\r' && ch != '\n') return;
				await ((JaJ)this).k(one, 0, 1);
				Advance(one, 1);
			}
		}

		/// <summary>Consumes count characters and returns them ("" at the end of the input).</summary>
		public async Task<string> IG(int count) {
			byte[] data = new byte[count];
			int read = await ((JaJ)this).k(data, 0, count);
			if (read <= 0) return "";
			Advance(data, read);
			return JqY.UC(data, 0, read);
		}

		private void Advance(byte[] data, int count) {
			for (int i = 0; i < count; i++) {
				char ch = (char)data[i];
				if (ch == '\n') {
					line++;
					offset = 0;
				} else {
					offset++;
				}
				position++;
				if (offset > MaxLineLength && ch != '\r') {
					throw new Jqo(1003, Where() + "Cargo file has the maximum " + MaxLineLength + " characters per line");
				}
				if (position > MaxMessageLength) {
					throw new Jqo(1003, Where() + "Cargo file has the maximum " + MaxMessageLength + " characters per message");
				}
			}
			if (marks.Count > 0) consumed.Write(data, 0, count);
		}

		private string Where() {
			return "(Line: " + line + ", Offset: " + offset + ") ";
		}
	}
}
