/*
 * Reads message bytes while tracking line, offset and absolute position, with nestable
 * backtracking. R pushes a mark of line, offset and backtrack.j(). t pops the newest mark and,
 * when asked, restores the counters, hands the bytes recorded since the mark to B and lowers
 * position by their count. Bytes are recorded only while a mark is open. Advance enforces 69
 * characters per line and 3500 per message.
 */
namespace alviVia
{
	internal sealed class Bwh : eLt
	{
		public int g()
		{
			return this.line;
		}

		public int V()
		{
			return this.offset;
		}

		public int X()
		{
			return position;
		}

		public override void Ud()
		{
			base.Ud();
			this.line = 0;
			this.offset = 0;
			position = 0;
			backtrack.B();
			marks.Clear();
		}

		public void R()
		{
			marks.Add(this.line);
			marks.Add(this.offset);
			marks.Add(backtrack.j());
		}

		/// <summary>
		/// Marks pop in reverse order of R; when the last one is gone, backtrack.o is called.
		/// </summary>
		public void t(bool restore)
		{
			int last = marks.Count - 1;
			int savedLine = (int)marks[last - 2];
			int savedOffset = (int)marks[last - 1];
			int savedMark = (int)marks[last];
			marks.RemoveAt(last);
			marks.RemoveAt(last - 1);
			marks.RemoveAt(last - 2);
			if (restore)
			{
				this.line = savedLine;
				this.offset = savedOffset;
				byte[] replay = backtrack.OI(savedMark);
				position -= replay.Length;
				B(replay);
				backtrack.Oc(savedMark);
			}
			if (marks.Count == 0)
				backtrack.o();
		}

		/// <summary>
		/// Loops while S yields a byte: space, tab, CR or LF is counted by Advance and taken with
		/// Af, and any other byte ends the loop.
		/// </summary>
		public void q()
		{
			byte[] buffer = new byte[1];
			while (S(buffer, 0, buffer.Length) > 0)
			{
				char ch = (char)(buffer[0] & 0xFF);
				if (ch == ' ' || ch == '\t' || ch == '\r' || ch == '\n')
				{
					Advance(buffer, 1);
					base.Af(buffer, 0, 1);
				}
				else
				{
					return;
				}
			}
		}

		/// <summary>
		/// Only the bytes actually returned are counted, so fewer than count may come back, and
		/// zero gives an empty string.
		/// </summary>
		public string i(int count)
		{
			byte[] buffer = new byte[count];
			count = base.Af(buffer, 0, count);
			if (count == 0)
				return "";
			Advance(buffer, count);
			return ewa.BV(buffer, 0, count);
		}

		public string n()
		{
			return "(Line: " + this.line + ", Offset: " + this.offset + ") ";
		}

		/// <summary>
		/// '\n' starts a new line at offset 0. CR is exempt from the line limit, so a 70th non-CR
		/// character on a line throws ewr 1003 but a CR there does not.
		/// </summary>
		private void Advance(byte[] data, int count)
		{
			if (count == 0)
				return;
			for (int i = 0; i < count; i++)
			{
				char ch = (char)(data[i] & 0xFF);
				if (ch == '\n')
				{
					this.line++;
					this.offset = 0;
				}
				else
				{
					this.offset++;
				}
				position++;
				if (this.offset > maxLineLength && ch != '\r')
				{
					throw new ewr(1003, n() + "Cargo file has the maximum " + maxLineLength + " characters per line");
				}
				if (position > maxMessageLength)
				{
					throw new ewr(1003, n() + "Cargo file has the maximum " + maxMessageLength + " characters per message");
				}
			}
			if (marks.Count > 0)
				backtrack.Ap(data, 0, count);
		}

		private int maxLineLength = 69;
		private int maxMessageLength = 3500;
		private int line = 0;
		private int offset = 0;
		private int position = 0;
		private edB backtrack = new edB();
		private Bha marks = new Bha();
	}
}
